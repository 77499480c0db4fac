using UnityEngine;
using System;

/// <summary>
/// Manager of all game
/// </summary>
public class App : MonoBehaviour
{
    //Версия игры
    public const string Version = "1.0.0";
}
