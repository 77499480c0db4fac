/*
 * Backdrop shown during login. Opening subscribes to FacebookActions.OnFbLogin and, after a 0.23 s
 * coroutine delay, runs OpenCallBack if it is set. Any login result closes the window, and closing
 * unsubscribes, so each open must be matched by a close to avoid stacking handlers.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class UIFacebookBackGround : UIBaseWindow
{
    public System.Action OpenCallBack = null;
    
    public override void OpenWindow()
    {
        base.OpenWindow();

        FacebookActions.OnFbLogin += CloseFbNativeLoginWindowCallBack;

        StartCoroutine(WaitForOpen());
    }

    IEnumerator WaitForOpen()
    {
        yield return new WaitForSeconds(0.23f);
        
        if (OpenCallBack!=null) OpenCallBack();
    }

	public void CloseFbNativeLoginWindowCallBack(bool result)
    {
		CloseWindow();
    }

    public override void CloseWindow()
    {
        base.CloseWindow();

        FacebookActions.OnFbLogin -= CloseFbNativeLoginWindowCallBack;
    }
}
