/*
 * Tests two UI behaviours against the Engine harness. The main controller must find an inactive
 * child popup by name, and that popup must open, pass Accepted to its callback and deactivate
 * after the accept click. The blackout screen, shown again one frame after hiding, must end up
 * active with its text. Each test resets Engine and advances it frame by frame.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit runs tests in one collection serially, so these never share the static Engine
    /// concurrently.
    /// </summary>
    [Collection("Engine")]
    public class WindowsTests
    {
        [Fact]
        public void MainControllerFindsAWindowByNameThatOpensAndCloses()
        {
            Engine.Reset();
            var root = new GameObject("UI");
            var popup = new GameObject("ResolveConfirmation").AddComponent<UISimplePopupWindow>();
            popup.transform.SetParent(root.transform);
            // The popup starts inactive, so the name lookup must find inactive children.
            popup.gameObject.SetActive(false);
            var ui = root.AddComponent<UIMainController>();
            Engine.Frame();

            var window = ui.GetWindow<UISimplePopupWindow>("ResolveConfirmation");
            Assert.Same(popup, window);
            PopupCallbackType answer = PopupCallbackType.None;
            // The answer stays None unless the popup invokes this callback.
            window.OpenPopup(p => answer = p.CallbackType);
            Engine.Frame();
            Assert.True(window.IsWindowCompletelyOpen() && window.gameObject.activeSelf);

            window.OnAcceptButtonClick();
            Engine.Frame();
            Assert.True(window.IsWindowCompletelyClosed());
            Assert.False(window.gameObject.activeSelf);
            Assert.Equal(PopupCallbackType.Accepted, answer);
        }

        [Fact]
        public void TheBlackoutScreenShownAgainWhileItHidesStaysShownWithItsText()
        {
            Engine.Reset();
            var screen = new GameObject("blackoutScreen").AddComponent<UIBlackoutScreen>();
            Host.SceneParts.Parts(screen);
            screen.Show("Day.1");
            // The condition is never true, so this returns only when the limit in the second
            // argument is reached.
            Engine.RunUntil(() => false, 2);
            screen.Hide();
            Engine.Frame();
            // The hide started above has had only one frame, so Show interrupts it.
            screen.Show("Day.2");
            Engine.RunUntil(() => false, 2);
            Assert.True(screen.gameObject.activeSelf && screen.textElement.gameObject.activeSelf);
        }
    }
}
