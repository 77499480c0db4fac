/*
 * Adds nothing to UIBaseWindow; all behaviour comes from the base window.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISimpleWindow : UIBaseWindow {

}
