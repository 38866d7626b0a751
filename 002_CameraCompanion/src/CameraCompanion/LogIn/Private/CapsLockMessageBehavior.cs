/*
 * Shows the attached element only while Caps Lock is on. It checks the key state once at setup,
 * re-checks it on every Caps Lock press through a global keyboard listener, and removes that
 * listener on teardown.
 */
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Common.DependencyInjection;
using Common.KeyboardManagement;

namespace CameraCompanion.LogIn.Private
{
    internal class CapsLockMessageBehavior : BehaviorBase<FrameworkElement>
    {
        readonly KeyGesture capsLockKeyGesture = new KeyGesture(Key.CapsLock);

        /// <summary>
        /// The state is read before the listener is registered, so the element is correct even if
        /// Caps Lock was already on.
        /// </summary>
        protected override void Initialize()
        {
            SetVisibility();
            ServiceResolver.Resolve<IGlobalKeyboardService>().RegisterKeyListener(
                this.capsLockKeyGesture,
                () =>
                    {
                        SetVisibility();
                        return false;
                    });
        }
        protected override void Uninitialize()
        {
            // Removal passes the same gesture field that was used for registration.
            ServiceResolver.Resolve<IGlobalKeyboardService>().UnregisterKeyListener(this.capsLockKeyGesture);
        }

        private void SetVisibility()
        {
            // Hidden, not Collapsed, keeps the element's layout space, so nearby content does not
            // move when Caps Lock toggles.
            this.AssociatedObject.Visibility = System.Console.CapsLock ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
