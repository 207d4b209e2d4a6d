// Stands in for the Xcode project API's PBXProject (UnityEditor.iOS.Xcode): it keeps the main
// target name it is given so a caller can read it back.
namespace UnityEditor.iOS.Xcode
{
    public class PBXProject
    {
        public string MainTargetName { get; private set; }

        public void SetUnityMainTargetName(string name)
        {
            MainTargetName = name;
        }
    }
}
