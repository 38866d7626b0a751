/*
 * A WPF pixel shader effect that dewarps its input on the GPU using values from DewarpData. Each
 * parameter is a dependency property tied to a shader constant register (0 to 5), plus the input
 * sampler in register 0. SetDewarpData is the single update path. Pan/tilt rotation and zoom
 * tangent animate over 150 ms with a fast start and long ease-out, while centre, size, lambda
 * offset and lens profile change at once. The very first rotation is applied without animation.
 * Large pan jumps get a rewritten start value so the sweep begins near the target.
 */
namespace Telvonex.Dewarp.Private
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;

    internal class DewarpEffect : ShaderEffect
    {
        private const double AnimateFromFieldOfView = 0.8490790955648089;
        private const double TwoHundredSeventyDegrees = 4.71238898038469;
        private const double AnimationAccelerationRatio = 0.1;
        private const double AnimationDecelerationRatio = 0.9; 

        private static readonly Uri DewarpEffectPackUri = new Uri("pack://application:,,,/CameraCompanion;component/ShaderEffect/DewarpEffect.ps");
        /// <summary>
        /// One shader object, loaded from an application resource, is shared by every instance.
        /// </summary>
        private static readonly PixelShader Shader = new PixelShader() { UriSource = DewarpEffectPackUri };

        /// <summary>
        /// Register 0 sampler; WPF fills it with the rendered content of the element the effect is
        /// applied to, sampled bilinearly.
        /// </summary>
        private static readonly DependencyProperty InputProperty = RegisterPixelShaderSamplerProperty("Input", typeof(DewarpEffect), 0, SamplingMode.Bilinear);
        /// <summary>
        /// The number passed to PixelShaderConstantCallback is the shader constant register each
        /// property writes to, so these indices must match the shader's register layout.
        /// </summary>
        private static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(Size), typeof(DewarpEffect), new UIPropertyMetadata(PixelShaderConstantCallback(0)));
        private static readonly DependencyProperty TangentOfFieldOfViewProperty = DependencyProperty.Register("TangentOfFieldOfView", typeof(double), typeof(DewarpEffect), new UIPropertyMetadata(PixelShaderConstantCallback(1)));
        private static readonly DependencyProperty LambdaOffsetProperty = DependencyProperty.Register("LambdaOffset", typeof(double), typeof(DewarpEffect), new UIPropertyMetadata(PixelShaderConstantCallback(2)));
        private static readonly DependencyProperty ImageCenterProperty = DependencyProperty.Register("ImageCenter", typeof(Point), typeof(DewarpEffect), new UIPropertyMetadata(PixelShaderConstantCallback(3)));
        private static readonly DependencyProperty RotationDataProperty = DependencyProperty.Register("RotationData", typeof(Vector3D), typeof(DewarpEffect), new UIPropertyMetadata(PixelShaderConstantCallback(4)));
        private static readonly DependencyProperty LensProfileProperty = DependencyProperty.Register("LensProfile", typeof(Vector3D), typeof(DewarpEffect), new UIPropertyMetadata(PixelShaderConstantCallback(5)));

        public DewarpEffect(DewarpData dewarpData)
        {
            PixelShader = Shader;
            // Pushes each property's current value to the shader once, so every register is set
            // before the first SetDewarpData call or change.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(SizeProperty);
            UpdateShaderValue(RotationDataProperty);
            UpdateShaderValue(TangentOfFieldOfViewProperty);
            UpdateShaderValue(LambdaOffsetProperty);
            UpdateShaderValue(ImageCenterProperty);
            UpdateShaderValue(LensProfileProperty);
            SetDewarpData(dewarpData);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        /// <summary>
        /// GetValue returns the animated value, so during a pan/tilt animation this is the
        /// in-between rotation rather than the target.
        /// </summary>
        private Vector3D RotationData => (Vector3D)GetValue(RotationDataProperty);

        private double TangentOfFieldOfView => (double)GetValue(TangentOfFieldOfViewProperty);

        internal void SetDewarpData(DewarpData newDewarpData)
        {
            // A zero vector is taken to mean "no rotation set yet". Any running animation is
            // removed and the base value is set so the first view appears without a sweep. A real
            // (0,0,0) rotation also takes this path.
            if (RotationData == default(Vector3D))
            {
                BeginAnimation(RotationDataProperty, null);
                SetValue(RotationDataProperty, newDewarpData.RotationData);
            }
            else
            {
                BeginAnimation(RotationDataProperty, GetPanTiltAnimation(newDewarpData.RotationData));                
            }

            // Zoom always animates, starting from the current, possibly mid-animation, tangent.
            BeginAnimation(TangentOfFieldOfViewProperty, GetZoomAnimation(newDewarpData.TangentOfFieldOfView));
            SetValue(ImageCenterProperty, newDewarpData.ImageCenter);
            SetValue(SizeProperty, newDewarpData.ImageSize);
            SetValue(LambdaOffsetProperty, newDewarpData.LambdaOffset);
            SetValue(LensProfileProperty, newDewarpData.LensProfile);
        }

        private DoubleAnimation GetZoomAnimation(double newTangentOfFieldOfView)
        {
            // Before any zoom has been applied the tangent is 0, so the animation starts from
            // Math.Tan of the fixed constant instead of from zero.
            var animateFrom = TangentOfFieldOfView <= 0 ? Math.Tan(AnimateFromFieldOfView) : TangentOfFieldOfView;

            var doubleAnimation = new DoubleAnimation(animateFrom, newTangentOfFieldOfView, new Duration(TimeSpan.FromMilliseconds(150)))
            {
                AccelerationRatio = AnimationAccelerationRatio,
                DecelerationRatio = AnimationDecelerationRatio
            };
            // A frozen animation is immutable and cheaper for WPF to run.
            doubleAnimation.Freeze();
            return doubleAnimation;
        }

        private Vector3DAnimation GetPanTiltAnimation(Vector3D newRotationData)
        {
            var animateFrom = RotationData;
            // When pan (Z) would change by more than π in either direction, the start is replaced:
            // X becomes 0, Y is kept, and Z comes from GetNewPanStartPoint, so the animation does
            // not sweep across the whole difference.
            if ((newRotationData.Z - RotationData.Z) > Math.PI || (RotationData.Z - newRotationData.Z) > Math.PI)
            {
                animateFrom = new Vector3D(0, RotationData.Y, GetNewPanStartPoint(newRotationData.Z));
            }

            var vector3DAnimation = new Vector3DAnimation(animateFrom, newRotationData, new Duration(TimeSpan.FromMilliseconds(150)))
            {
                AccelerationRatio = AnimationAccelerationRatio,
                DecelerationRatio = AnimationDecelerationRatio
            };
            vector3DAnimation.Freeze();
            return vector3DAnimation;
        }

        /// <summary>
        /// Traced examples: current Z = -3, new pan = 3 gives from = 3 - 3 + 4.712 = 4.712. Since
        /// 4.712 - 3 = 1.712 ≤ π, it starts at 4.712. Current Z = 3, new pan = -3 gives to = -3 + 3
        /// - 1.571 = -1.571. Since -1.571 + 3 = 1.429 ≤ 4.712, it starts at -1.571.
        /// </summary>
        private double GetNewPanStartPoint(double newPan)
        {
            if (RotationData.Z < 0)
            {
                var from = newPan + RotationData.Z + TwoHundredSeventyDegrees;
                return (from - newPan) <= Math.PI ? from : newPan + RotationData.Z + (Math.PI / 2);
            }

            const double NinetyDegrees = Math.PI / 2;
            var to = newPan + RotationData.Z - NinetyDegrees;
            return (to + RotationData.Z) <= TwoHundredSeventyDegrees ? to : newPan + RotationData.Z - TwoHundredSeventyDegrees;
        }
    }
}
