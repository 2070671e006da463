/*
 * Singleton component whose Init, Start and OnDestroy methods have empty bodies.
 */
using UnityEngine;

public class GameplayManager : BelmeZa.MonoSingleton<GameplayManager>
{
    protected override void Init()
    {
    }

    public void Start()
    {

    }

    protected void OnDestroy()
    {

    }
}
