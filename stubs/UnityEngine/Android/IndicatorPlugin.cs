// Stand-in for the busy-indicator plugin (the Java class IndicatorManager) that
// FENVILORIndicatorManager calls: show prints and returns an id, dismiss prints the id it is given.
namespace UnityEngine.AndroidStandIns
{
    [JavaClass("IndicatorManager")]
    public class IndicatorManager
    {
        static int s_LastId;

        public int show(Activity activity, string name, string defType)
        {
            int id = ++s_LastId;
            Engine.Print("android: indicator show " + name + " (" + defType + ") id " + id);
            return id;
        }

        public void dismiss(Activity activity, int id)
        {
            Engine.Print("android: indicator dismiss id " + id);
        }
    }
}
