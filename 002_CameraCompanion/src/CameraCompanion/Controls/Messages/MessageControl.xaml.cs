#region

using System.Windows;
using System.Windows.Controls;

#endregion

namespace CameraCompanion.Controls.Messages
{
    /// <summary>
    /// Interaction logic for MessageControl.xaml
    /// </summary>
    public partial class MessageControl : UserControl
    {
        /// <summary>
        /// Message Property.
        /// </summary>
        public static readonly DependencyProperty MessageProperty = DependencyProperty.Register("Message",
            typeof(string), typeof(MessageControl));

        /// <summary>
        /// Message Type Dependency Property.
        /// </summary>
        public static readonly DependencyProperty MessageTypeProperty = DependencyProperty.Register("MessageType",
            typeof(MessageType), typeof(MessageControl));

        /// <summary>
        /// Message Placement Dependency Property.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("ArrowPlacement",
            typeof(ArrowPlacement), typeof(MessageControl));

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageControl"/> class. 
        /// </summary>
        public MessageControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the message to be displayed with the control.
        /// </summary>
        public string Message
        {
            get
            {
                // Bindings and styles call GetValue and SetValue directly, not these wrappers, so
                // no extra logic belongs here.
                return (string)this.GetValue(MessageProperty);
            }

            set
            {
                this.SetValue(MessageProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the type of the Message this control is displaying.
        /// </summary>
        public MessageType MessageType
        {
            get
            {
                // No default metadata is registered, so an unset MessageType reads as the enum's
                // zero value.
                return (MessageType)this.GetValue(MessageTypeProperty);
            }

            set
            {
                this.SetValue(MessageTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the placement of the arrow of this control.
        /// </summary>
        public ArrowPlacement ArrowPlacement
        {
            get
            {
                // The field is PlacementProperty but the registered name is "ArrowPlacement". XAML
                // resolves it by the registered name, which must keep matching this property.
                return (ArrowPlacement)this.GetValue(PlacementProperty);
            }

            set
            {
                this.SetValue(PlacementProperty, value);
            }
        }
    }
}
