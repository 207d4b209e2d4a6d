/*
 * Exposes the Xcode project's inherited SetUnityMainTargetName through a public setter for the
 * main target name.
 */
using NiceIO;
using Bee.Core;
using UnityEditor.iOS.Xcode;
using Bee.NativeProgramSupport;

namespace MacStandalonePlayerBuildProgram
{
    class MacPBXProject: PBXProject
    {
        public void SetMainTargetName(string name)
        {
            // The name is passed on unchanged and unchecked, including null or empty.
            SetUnityMainTargetName(name);
        }
    }
}
