using UnityEngine;

/// <summary>
/// Конфиг с описанием всех анимаций на уровне (количество, имя, дорожку(и), задержки между спанами и т.д.)
/// </summary>
[CreateAssetMenu(menuName = "Animals/AnimalsDataBase")]
public class AnimalsDataBase : ScriptableObject
{
    /// <summary>
    /// Описания видов всех анимаций (задержки между спаном, дорожки, типа поведения, имя анимации)
    /// </summary>
    public AnimalData[] animals;

    /// <summary>
    /// Рандомный интервал, который будет использоваться между появлениями на сцене
    /// </summary>
    public MinMaxValue delay;
}
