// Stand-in for android.media.MediaScannerConnection: scanFile prints the paths it would add to the
// album.
namespace UnityEngine.AndroidStandIns
{
    [JavaClass("android.media.MediaScannerConnection")]
    public static class MediaScannerConnection
    {
        public static void scanFile(object context, string[] paths, string[] mimeTypes, object callback)
        {
            Engine.Print("android: media scan " + string.Join(", ", paths));
        }
    }
}
