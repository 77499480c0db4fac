using System;
using UnityEngine;

/// <summary>
/// Базовый класс для скрипта животного, определяет тип, имя и текущую дорожку и событие, что закончилась анимация движения
/// </summary>
public class BaseAnimalAI : MonoBehaviour
{
    /// <summary>
    /// Имя анимации животного, название префаба в ассетам бандле с анимациями животных
    /// </summary>
    public string animalName;

    /// <summary>
    /// Тип животного, определяет возможное перемещение по дорожкам
    /// </summary>
    public AnimalType animalType;

    [HideInInspector]
    public int currentAnimalWay;

    /// <summary>
    /// Колбэк, что закончилась анимация движения
    /// </summary>
    public event Action<BaseAnimalAI> OnRemoveAnimal;

    /// <summary>
    /// Destroying the animal raises the event once, and then clears it so handlers are dropped and
    /// cannot fire again.
    /// </summary>
    protected void OnDestroy()
    {
        if (OnRemoveAnimal != null)
        {
            OnRemoveAnimal(this);
            OnRemoveAnimal = null;
        }
    }
}
