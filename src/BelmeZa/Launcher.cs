using System;
using UnityEngine;

namespace BelmeZa
{
    /// <summary>
    /// The boot scene's launcher. On Start it creates each [FrimaManager] behaviour of the game on
    /// its own persistent GameObject, makes the framework managers exist (the screen manager with
    /// its tooltip manager beside it, the input manager), then raises OnLaunched.
    /// </summary>
    public class Launcher : AbstractLauncher<RData>
    {
        private void Start()
        {
            CreateFrimaManagers();
            CreateFrameworkManagers();
            UnityEngine.Debug.Log("Launcher: managers launched, build " + ApplicationManager.Instance.Configuration.GetBuildVersion());
            RaiseOnLaunched();
        }

        private void CreateFrimaManagers()
        {
            foreach (Type xType in GetType().Assembly.GetTypes())
            {
                if (!typeof(MonoBehaviour).IsAssignableFrom(xType) || xType.IsAbstract || !xType.IsDefined(typeof(FrimaManagerAttribute), false))
                {
                    continue;
                }
                if (FindObjectOfType(xType) != null)
                {
                    continue;
                }
                GameObject xManager = new GameObject(xType.Name);
                DontDestroyOnLoad(xManager);
                xManager.AddComponent(xType);
                UnityEngine.Debug.Log("Launcher: created " + xType.Name);
            }
        }

        private void CreateFrameworkManagers()
        {
            Ensure<ApplicationManager>();
            Ensure<RDatabaseManager>();
            Ensure<ProfileManager>();
            Ensure<SoundManager>();
            Ensure<allalor.coltexpress.input.InputManager>();
            Ensure<ScreenManager>();
            if (ScreenManager.Instance.GetComponent<TooltipManager>() == null)
            {
                ScreenManager.Instance.gameObject.AddComponent<TooltipManager>();
            }
        }

        private static void Ensure<T>() where T : MonoSingleton<T>
        {
            if (!MonoSingleton<T>.IsInstantiated)
            {
                UnityEngine.Debug.Log("Launcher: created " + MonoSingleton<T>.Instance.name);
            }
        }
    }
}
