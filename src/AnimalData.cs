using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Описание анимации для животного с маршрутами, возможным поведением и т.д. движения
/// </summary>
[CreateAssetMenu(menuName = "Animals/AnimalData")]
public class AnimalData : ScriptableObject
{
    /// <summary>
    /// Имя животного
    /// </summary>
    public string animalName;
    /// <summary>
    /// Тип животного
    /// </summary>
    public AnimalType animalType;
    /// <summary>
    /// Дорожки по которым могут бегать животные
    /// </summary>
    public List<Way> ways;
    /// <summary>
    /// Описание типов движения и вес каждого типа (вес используется для рандома при выборе под-анимации)
    /// </summary>
    public List<MovementSet> movementSettings;
    /// <summary>
    /// Задержка между появлениями на сцене
    /// </summary>

    public MinMaxValue delay;
    /// <summary>
    /// Факт, что животное не будет уничтожаться и будет бесконечно двигаться по маршруту
    /// </summary>
    public bool track;
    /// <summary>
    /// Кол-во животных на сцене за раз
    /// </summary>
    public int maxCountOnScene = 5;
    /// <summary>
    /// Факт, что мы будем обрабатывать под-поведение. Полезно, открывать и засяканивать анимации видов, которые не имут под-поведения
    /// </summary>
    public bool activateAI = true;

}
