/*
 * Switches between a default and a completed view for challenge progress; the completed view
 * starts hidden in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengesProgressElement : MonoBehaviour
{
    public GameObject TextElement;
    public GameObject activeTextElement;
    public GameObject completedView;
    public GameObject defaultView;

    public  void Awake()
    {
        completedView.SetActive(false);
    }

    public void UpdateElement(bool complete)
    {
        completedView.SetActive(complete);
        defaultView.SetActive(!complete);
    }
}
