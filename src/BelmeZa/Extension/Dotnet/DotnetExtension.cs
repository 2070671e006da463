using System;

namespace BelmeZa.Extension.Dotnet
{
    public static class DotnetExtension
    {
        /// <summary>
        /// Null test that also sees a destroyed engine object as null.
        /// </summary>
        public static bool IsNullExt(this object aObject)
        {
            UnityEngine.Object xEngineObject = aObject as UnityEngine.Object;
            return xEngineObject is null ? aObject == null : xEngineObject == null;
        }

        public static bool IsNotNullExt(this object aObject)
        {
            return !aObject.IsNullExt();
        }

        /// <summary>
        /// Calls the handler when there is one.
        /// </summary>
        public static void SafeInvokeExt<T>(this Action<T> aHandler, T aArg)
        {
            if (aHandler != null)
            {
                aHandler(aArg);
            }
        }
    }
}
