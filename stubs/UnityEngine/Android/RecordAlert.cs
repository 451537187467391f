// Stand-in for the record alert sound (the Java class RecordAlert): loading
// and playing it only print.
namespace UnityEngine.AndroidStandIns
{
    [JavaClass("RecordAlert")]
    public static class RecordAlert
    {
        public static void AlertLoad() { Engine.Print("android: record alert loaded"); }
        public static void Play() { Engine.Print("android: record alert played"); }
        public static void AlertPlay() { Engine.Print("android: record alert played"); }
    }
}
