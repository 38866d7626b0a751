/*
 * Turns mouse, touch and keyboard input on a video element into pan, tilt and zoom requests for a
 * dewarped image, leaving the view math to derived classes through the abstract Center, Zoom and
 * ResetZoom members. Initialize subscribes the input handlers, publishes bindable PTZ actions and,
 * once the element has loaded, copies the configured key bindings into the owning window;
 * Uninitialize undoes all three. Every entry point is gated by IsDewarpSupported, IsDewarpEnabled
 * and DisableKeyboardCapturing. A static flag carries state from a touch drag to the following
 * touch-up, so a drag is not also taken as a tap.
 */
using Telvonex.UI.Mvvm;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Media3D;
using Keyboard = System.Windows.Input.Keyboard;
using Window = System.Windows.Window;

namespace Telvonex.Dewarp
{
    /// <summary>
    /// Base for a behavior attached to a FrameworkElement; subclasses supply the field of view and
    /// the center and zoom operations that all input paths here end in.
    /// </summary>
    public abstract class DewarpBehavior : BehaviorBase<FrameworkElement>
    {
        public static readonly DependencyProperty VideoElementProperty =
            DependencyProperty.Register("VideoElement", typeof(FrameworkElement), typeof(DewarpBehavior));

        public static readonly DependencyProperty IsDewarpSupportedProperty =
            DependencyProperty.Register("IsDewarpSupported", typeof(bool), typeof(DewarpBehavior));

        public static readonly DependencyProperty DisableKeyboardCapturingProperty =
            DependencyProperty.Register("DisableKeyboardCapturing", typeof(bool), typeof(DewarpBehavior), new FrameworkPropertyMetadata(DisableKeyboardCapturingPropertyChanged));

        public static readonly DependencyProperty TiltOrientationProperty =
            DependencyProperty.Register("TiltOrientation", typeof(TiltOrientation), typeof(DewarpBehavior));

        public static readonly DependencyProperty DewarpKeyBindingsProperty =
            DependencyProperty.Register("DewarpKeyBindings", typeof(DewarpKeyBindingCollection), typeof(WPFDewarpBehavior));

        public static readonly DependencyProperty ZoomInActionProperty =
            DependencyProperty.Register("ZoomInAction", typeof(Action), typeof(DewarpBehavior));

        public static readonly DependencyProperty ZoomOutActionProperty =
            DependencyProperty.Register("ZoomOutAction", typeof(Action), typeof(DewarpBehavior));

        public static readonly DependencyProperty ResetZoomActionProperty =
            DependencyProperty.Register("ResetZoomAction", typeof(Action), typeof(DewarpBehavior));

        public static readonly DependencyProperty PanLeftActionProperty =
            DependencyProperty.Register("PanLeftAction", typeof(Action), typeof(DewarpBehavior));

        public static readonly DependencyProperty PanRightActionProperty =
            DependencyProperty.Register("PanRightAction", typeof(Action), typeof(DewarpBehavior));

        public static readonly DependencyProperty TiltDownActionProperty =
            DependencyProperty.Register("TiltDownAction", typeof(Action), typeof(DewarpBehavior));

        public static readonly DependencyProperty TiltUpActionProperty =
            DependencyProperty.Register("TiltUpAction", typeof(Action), typeof(DewarpBehavior));

        /// <summary>
        /// Left unset, the value is the zero vector, which the LensProfile getter replaces with
        /// DefaultLensProfile.
        /// </summary>
        public static readonly DependencyProperty LensProfileProperty =
            DependencyProperty.Register("LensProfile", typeof(Vector3D), typeof(DewarpBehavior));

        /// <summary>
        /// Left unset, the value is 0, which the NativeImageHeight getter replaces with
        /// DefaultNativeImageHeight.
        /// </summary>
        public static readonly DependencyProperty NativeImageHeightProperty =
            DependencyProperty.Register("NativeImageHeight", typeof(int), typeof(DewarpBehavior));

        protected const double NoZoomFactor = 1.0;
        /// <summary>
        /// With ZoomOffset 3, a zoom factor of 12 maps through TiltFieldOfView to a field of view
        /// of PI / 15.
        /// </summary>
        protected const double MaxZoomFactor = 12.0;

        /// <summary>
        /// Distance in element pixels that one keyboard pan or tilt shifts the point handed to
        /// Center.
        /// </summary>
        private const double PanTiltStep = 100.0;
        private const double ZoomOffset = 3.0;
        private const double ScaleZoomInFactor = 1.5;
        /// <summary>
        /// About 0.667, so one zoom-out step undoes exactly one zoom-in step of 1.5.
        /// </summary>
        private const double ScaleZoomOutFactor = 1/ScaleZoomInFactor;
        private const int DefaultNativeImageHeight = 1944;

        private const int SingleManipulator = 1;
        private const int TwoManipulators = 2;

        private static readonly Vector3D DefaultLensProfile = new Vector3D(-43.9707, 29.1485, 715.7322); 

        /// <summary>
        /// Set by a one-finger drag and cleared on every touch-up; being static, one flag serves
        /// all instances of the behavior.
        /// </summary>
        private static bool isManipulating;

        #region abstract protected

        protected abstract bool IsDewarpEnabled { get; }
        protected abstract double CurrentFieldOfView { get; }

        protected abstract void Center(Point pointToCenterOn, bool isTouchPanEvent = false);
        protected abstract void Zoom(Point mousePos, double scaleZoomFactor);
        protected abstract void ResetZoom();

        #endregion

        public FrameworkElement VideoElement
        {
            get { return (FrameworkElement)GetValue(VideoElementProperty); }
            set { SetValue(VideoElementProperty, value); }
        }

        public bool IsDewarpSupported
        {
            get { return (bool)GetValue(IsDewarpSupportedProperty); }
            set { SetValue(IsDewarpSupportedProperty, value); }
        }

        public bool DisableKeyboardCapturing
        {
            get { return (bool)GetValue(DisableKeyboardCapturingProperty); }
            set { SetValue(DisableKeyboardCapturingProperty, value); }
        }

        public DewarpKeyBindingCollection DewarpKeyBindings
        {
            get { return (DewarpKeyBindingCollection)GetValue(DewarpKeyBindingsProperty); }
            set { SetValue(DewarpKeyBindingsProperty, value); }
        }

        public TiltOrientation TiltOrientation
        {
            get { return (TiltOrientation)GetValue(TiltOrientationProperty); }
            set { SetValue(TiltOrientationProperty, value); }
        }

        public Action ZoomInAction
        {
            get { return (Action)GetValue(ZoomInActionProperty); }
            set { SetValue(ZoomInActionProperty, value); }
        }

        public Action ZoomOutAction
        {
            get { return (Action)GetValue(ZoomOutActionProperty); }
            set { SetValue(ZoomOutActionProperty, value); }
        }

        public Action ResetZoomAction
        {
            get { return (Action)GetValue(ResetZoomActionProperty); }
            set { SetValue(ResetZoomActionProperty, value); }
        }

        public Action PanLeftAction
        {
            get { return (Action)GetValue(PanLeftActionProperty); }
            set { SetValue(PanLeftActionProperty, value); }
        }

        public Action PanRightAction
        {
            get { return (Action)GetValue(PanRightActionProperty); }
            set { SetValue(PanRightActionProperty, value); }
        }

        public Action TiltUpAction
        {
            get { return (Action)GetValue(TiltUpActionProperty); }
            set { SetValue(TiltUpActionProperty, value); }
        }

        public Action TiltDownAction
        {
            get { return (Action)GetValue(TiltDownActionProperty); }
            set { SetValue(TiltDownActionProperty, value); }
        }
        
        public Vector3D LensProfile
        {
            get
            {
                // The default value of a Vector3D dependency property is (0, 0, 0), so that exact
                // vector means no profile was given.
                Vector3D value = (Vector3D)GetValue(LensProfileProperty);
                if (value == new Vector3D())
                {
                    return DefaultLensProfile;
                }

                return value;
            }

            set { SetValue(LensProfileProperty, value); }
        }

        public int NativeImageHeight
        {
            get
            {
                // Zero (the unset default) or any negative height falls back to
                // DefaultNativeImageHeight.
                int value = (int)GetValue(NativeImageHeightProperty);
                if (value <= 0)
                {
                    return DefaultNativeImageHeight;
                }

                return value;
            }

            set { SetValue(NativeImageHeightProperty, value); }
        }

        /// <summary>
        /// The explicit VideoElement wins when set; otherwise the element the behavior is attached
        /// to is used, and every event and size below reads from this choice.
        /// </summary>
        protected FrameworkElement ElementToDewarp { get { return VideoElement ?? AssociatedObject; } }
        protected double Height { get { return ElementToDewarp.ActualHeight; } }
        protected double Width { get { return ElementToDewarp.ActualWidth; } }
        protected Point ImageCenter { get { return new Point(Width / 2, Height / 2); } }

        /// <summary>
        /// Touch, mouse-click and keyboard pan and tilt need both support and the subclass's
        /// enabled state, while zoom below needs support only.
        /// </summary>
        protected virtual bool CanPanTilt { get { return IsDewarpSupported && IsDewarpEnabled; } }
        protected virtual bool CanZoom { get { return IsDewarpSupported; } }

        /// <summary>
        /// Inverse of TiltFieldOfView: a field of view of PI / 4 gives 4 - 3 = 1, and PI / 15 gives
        /// 12.
        /// </summary>
        protected double CurrentZoomFactor { get { return (Math.PI / CurrentFieldOfView) - ZoomOffset; } }

        protected virtual double ManipulationDeltaTranslationFactor { get { return NoZoomFactor; } }
        protected virtual double ManipulationDeltaScaleFactor { get { return NoZoomFactor; } }

        /// <summary>
        /// Maps a zoom factor to a field of view in radians, e.g. zoom 1 gives PI / 4 and zoom 12
        /// gives PI / 15.
        /// </summary>
        protected double TiltFieldOfView(double zoomFactor)
        {
            return Math.PI / (zoomFactor + ZoomOffset);
        }

        /// <summary>
        /// WPF raises the manipulation events subscribed here only when IsManipulationEnabled is
        /// true, and Focusable lets SetFocus move keyboard focus onto the element.
        /// </summary>
        protected override void Initialize()
        {
            InitializePTZActions();
            SubscribeToEvents();
            ElementToDewarp.IsManipulationEnabled = true;
            ElementToDewarp.Focusable = true;
        }

        /// <summary>
        /// Loaded is not detached here because OnLoaded removes itself when it runs.
        /// </summary>
        protected override void Uninitialize()
        {
            UninitializePTZActions();
            UnsubscribeToEvents();
            RemoveKeyBindings();
        }

        /// <summary>
        /// A point is returned unchanged unless it lies exactly at the element's center; such a
        /// point is moved one pixel up for Ceiling or one pixel down for Desk, e.g. (400, 300) in
        /// an 800 by 600 element becomes (400, 299) for Ceiling. Any other orientation leaves it as
        /// is.
        /// </summary>
        protected Point AdjustInitialHeightPosition(Point position)
        {
            bool hasNotMoved = (position.Y / Height != 0.5) || (position.X / Width != 0.5);
            if (hasNotMoved)
            {
                return position;
            }

            if (TiltOrientation == TiltOrientation.Ceiling)
            {
                return new Point(position.X, position.Y - 1);
            }

            if (TiltOrientation == TiltOrientation.Desk)
            {
                return new Point(position.X, position.Y + 1);
            }
            return position;
        }

        /// <summary>
        /// The actions are dependency properties so other code can bind and call them; each is
        /// wrapped in the same keyboard gate that the key bindings use, so they do nothing while
        /// keyboard capturing is disabled.
        /// </summary>
        private void InitializePTZActions()
        {
            ZoomInAction = () => { InvokeZoomAction(ZoomIn); };
            ZoomOutAction = () => { InvokeZoomAction(ZoomOut); };
            PanLeftAction = () => { InvokePanTiltAction(PanLeft); };
            PanRightAction = () => { InvokePanTiltAction(PanRight); };
            TiltDownAction = () => { InvokePanTiltAction(TiltDown); };
            TiltUpAction = () => { InvokePanTiltAction(TiltUp); };
            ResetZoomAction = () => { InvokeZoomAction(ResetZoom); };
        }

        private void InvokeZoomAction(Action zoomAction)
        {
            if (CanZoomWithKeyboard())
            {
                zoomAction();
            }
        }

        private void InvokePanTiltAction(Action panTiltAction)
        {
            if (CanPanTiltWithKeyboard())
            {
                panTiltAction();
            }
        }

        private void UninitializePTZActions()
        {
            ZoomInAction = null;
            ZoomOutAction = null;
            PanLeftAction = null;
            PanRightAction = null;
            TiltDownAction = null;
            TiltUpAction = null;
            ResetZoomAction = null;
        }

        private void SubscribeToEvents()
        {
            ElementToDewarp.Loaded += OnLoaded;
            ElementToDewarp.PreviewMouseWheel += OnMouseWheel;
            ElementToDewarp.MouseLeftButtonUp += OnMouseUp;
            ElementToDewarp.ManipulationStarting += OnManipulationStarting;
            ElementToDewarp.ManipulationDelta += OnManipulationDelta;
            ElementToDewarp.TouchUp += OnTouchUp;
        }

        private void UnsubscribeToEvents()
        {
            ElementToDewarp.PreviewMouseWheel -= OnMouseWheel;
            ElementToDewarp.MouseLeftButtonUp -= OnMouseUp;
            ElementToDewarp.ManipulationStarting -= OnManipulationStarting;
            ElementToDewarp.ManipulationDelta -= OnManipulationDelta;
            ElementToDewarp.TouchUp -= OnTouchUp;
        }

        /// <summary>
        /// Flipping the property adds or removes the window key bindings at once, rather than
        /// waiting for the next load.
        /// </summary>
        private static void DisableKeyboardCapturingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool isDisabled = (bool)e.NewValue;

            DewarpBehavior behavior = (DewarpBehavior)d;
            behavior.ToggleKeyboardCapturing(isDisabled);
        }

        private void ToggleKeyboardCapturing(bool isDisabled)
        {
            if (isDisabled)
            {
                RemoveKeyBindings();
            }
            else
            {
                SetKeyBindings();
            }
        }

        /// <summary>
        /// Nothing happens without a window to host the bindings or without a configured
        /// collection. Existing matching bindings are removed first, so calling this twice does not
        /// add each binding twice.
        /// </summary>
        private void SetKeyBindings()
        {
            Window owner = FindOwner(ElementToDewarp);
            if (owner == null || DewarpKeyBindings == null)
            {
                return;
            }

            // Remove any lingering key bindings
            RemoveKeyBindings();

            foreach (DewarpKeyBinding keyBinding in DewarpKeyBindings)
            {
                // A command is built only for a binding that has none, so a command set elsewhere
                // is kept and a binding re-added later reuses its first command.
                if (keyBinding.Command == null)
                {
                    switch (keyBinding.Action)
                    {
                        case DewarpAction.ZoomIn:
                            keyBinding.Command = new RelayCommand(ZoomIn, CanZoomWithKeyboard);
                            break;
                        case DewarpAction.ZoomOut:
                            keyBinding.Command = new RelayCommand(ZoomOut, CanZoomWithKeyboard);
                            break;
                        case DewarpAction.Left:
                            keyBinding.Command = new RelayCommand(PanLeft, CanPanTiltWithKeyboard);
                            break;
                        case DewarpAction.Right:
                            keyBinding.Command = new RelayCommand(PanRight, CanPanTiltWithKeyboard);
                            break;
                        case DewarpAction.Down:
                            keyBinding.Command = new RelayCommand(TiltDown, CanPanTiltWithKeyboard);
                            break;
                        case DewarpAction.Up:
                            keyBinding.Command = new RelayCommand(TiltUp, CanPanTiltWithKeyboard);
                            break;
                        case DewarpAction.ResetZoom:
                            keyBinding.Command = new RelayCommand(ResetZoom, CanZoomWithKeyboard);
                            break;
                        default:
                            // An Action outside the seven handled values stops the loop here,
                            // leaving the bindings added so far in place.
                            throw new InvalidEnumArgumentException("keyBinding.Action", (int)keyBinding.Action, typeof(DewarpAction));
                    }
                }

                // The binding is placed on the window rather than the element, so its key fires
                // wherever focus is inside that window.
                owner.InputBindings.Add(keyBinding);
            }
        }

        private bool CanPanTiltWithKeyboard()
        {
            return CanPanTilt && !DisableKeyboardCapturing && IsDewarpEnabled;
        }

        private bool CanZoomWithKeyboard()
        {
            return CanZoom && !DisableKeyboardCapturing;
        }

        /// <summary>
        /// Only bindings that are also in the current DewarpKeyBindings collection are removed;
        /// other input bindings on the window stay.
        /// </summary>
        private void RemoveKeyBindings()
        {
            Window owner = FindOwner(ElementToDewarp);
            if (owner == null)
            {
                // Since the owner is null, there's nothing to remove from
                return;
            }

            // ToList takes a snapshot, because removing items while still enumerating
            // InputBindings would fail.
            var keyBindings = owner.InputBindings.OfType<DewarpKeyBinding>()
                .Where(k => DewarpKeyBindings != null && DewarpKeyBindings.Cast<DewarpKeyBinding>().Contains(k))
                .ToList();
            foreach (DewarpKeyBinding keyBinding in keyBindings)
            {
                owner.InputBindings.Remove(keyBinding);
            }
        }

        /// <summary>
        /// The handler detaches itself, so bindings are set up on the first load only; later
        /// changes go through DisableKeyboardCapturingPropertyChanged.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ElementToDewarp.Loaded -= OnLoaded;

            if (!DisableKeyboardCapturing && IsDewarpSupported)
            {
                SetKeyBindings();
            }
        }

        private static void OnManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            // Only translation and scaling are reported, so two-finger rotation never reaches
            // OnManipulationDelta.
            e.Mode = ManipulationModes.TranslateX | ManipulationModes.TranslateY | ManipulationModes.Scale;
        }

        /// <summary>
        /// One finger pans and tilts, two or more zoom. E.g. in an 800 by 600 element with factor
        /// 1, a drag delta of (20, -10) centers on (380, 310), so the image follows the finger.
        /// </summary>
        private void OnManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.Manipulators.Count() == SingleManipulator && CanPanTilt)
            {
                var delta = e.DeltaManipulation.Translation;
                // Any movement marks the gesture as a drag, so OnTouchUp will not also center on
                // the lift point.
                if (delta.Length > 0)
                {
                    isManipulating = true;
                }
                if (delta.X.Equals(0) && delta.Y.Equals(0))
                {
                    return;
                }

                Point position = ImageCenter - ManipulationDeltaTranslationFactor * delta;
                Center(position, true);
            }
            else if (e.Manipulators.Count() >= TwoManipulators && CanZoom)
            {
                var delta = e.DeltaManipulation.Scale;
                if (delta.X.Equals(1))
                {
                    return;
                }

                // Growth is multiplied by the subclass factor and shrinkage divided by it, so both
                // directions get stronger; with factor 2, a scale of 1.1 gives 2.2 and 0.9 gives
                // 0.45.
                double deltaZoomFactor = delta.X > NoZoomFactor
                    ? ManipulationDeltaScaleFactor * delta.X
                    : delta.X / ManipulationDeltaScaleFactor;

                Zoom(e.ManipulationOrigin, deltaZoomFactor);
            }
        }

        /// <summary>
        /// A touch that did not drag acts as a tap and centers on the touch point; the flag is
        /// reset in every case so the next gesture starts clean.
        /// </summary>
        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            if (CanPanTilt && !isManipulating)
            {
                Point position = e.GetTouchPoint(ElementToDewarp).Position;
                Center(position, true);
            }

            isManipulating = false;
        }

        /// <summary>
        /// Only zooming in takes keyboard focus; each wheel notch, whatever its size, zooms by one
        /// fixed step of 1.5 or 1/1.5 around the mouse position.
        /// </summary>
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!CanZoom)
            {
                return;
            }

            if (e.Delta > 0)
            {
                SetFocus();
            }

            double deltaZoomFactor = e.Delta > 0 ? ScaleZoomInFactor : ScaleZoomOutFactor;
            Zoom(e.MouseDevice.GetPosition(ElementToDewarp), deltaZoomFactor);
        }

        /// <summary>
        /// A left-button release centers the view on the clicked point, without the touch flag.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!CanPanTilt)
            {
                return;
            }

            Point position = e.GetPosition(ElementToDewarp);
            Center(position);
        }

        /// <summary>
        /// Keyboard zoom uses the element's center as the anchor, so the view scales in place.
        /// </summary>
        private void ZoomIn()
        {
            SetFocus();
            Point mousePos = new Point(Width / 2, Height / 2);
            Zoom(mousePos, ScaleZoomInFactor);
        }

        private void ZoomOut()
        {
            Point mousePos = new Point(Width / 2, Height / 2);
            Zoom(mousePos, ScaleZoomOutFactor);
        }

        /// <summary>
        /// The four keyboard moves center on a point PanTiltStep pixels off the element's center,
        /// e.g. (400, 200) for tilt up in an 800 by 600 element.
        /// </summary>
        private void TiltUp()
        {
            Point pointToCenterOn = new Point(Width / 2, Height / 2 - PanTiltStep);
            Center(pointToCenterOn);
        }

        private void TiltDown()
        {
            Point pointToCenterOn = new Point(Width / 2, Height / 2 + PanTiltStep);
            Center(pointToCenterOn);
        }

        private void PanLeft()
        {
            Point pointToCenterOn = new Point(Width / 2 - PanTiltStep, Height / 2);
            Center(pointToCenterOn);
        }

        private void PanRight()
        {
            Point pointToCenterOn = new Point(Width / 2 + PanTiltStep, Height / 2);
            Center(pointToCenterOn);
        }

        /// <summary>
        /// Both calls are made: Keyboard.Focus sets keyboard focus, and Focus also sets logical
        /// focus within the focus scope.
        /// </summary>
        private void SetFocus()
        {
            Keyboard.Focus(ElementToDewarp);
            ElementToDewarp.Focus();
        }

        /// <summary>
        /// Looks for a host window in order: the object itself if it is a Window, then the window
        /// that contains it, then the application's main window. It returns null only when the last
        /// step has no application or no main window.
        /// </summary>
        private static Window FindOwner(DependencyObject sender)
        {
            Window window = sender as Window;
            if (window != null)
            {
                return window;
            }

            window = Window.GetWindow(sender);
            if (window != null)
            {
                return window;
            }

            if (Application.Current == null)
            {
                return null;
            }

            return Application.Current.MainWindow;
        }
    }
}
