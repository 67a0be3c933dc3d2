/*
 * A templated control that exposes readings (an error value, two temperatures and a current), a
 * resolution with its selectable values, and two visual-state drivers. IsReady selects Ready or
 * NotReady in the IsWindReady group, and AcquisitionStatu selects one of the AcqusitionStates;
 * both work through change callbacks that call VisualStateManager. OnApplyTemplate reapplies both
 * states once the template exists, because default values never trigger callbacks. The reading and
 * resolution properties have no callbacks and only hold values.
 */
using System.Windows;
using System.Windows.Controls;
using LidarWare.Tools;
using System.ComponentModel;

namespace WindRemoter
{
    /// <summary>
    /// The ready group here is named IsWindReady, not ConnectionStates as in
    /// AcquisitionStatuControl, so a template must use the group and state names exactly as
    /// written, including Unkonwn.
    /// </summary>
    [TemplateVisualState(GroupName = "IsWindReady", Name = "Ready")]
    [TemplateVisualState(GroupName = "IsWindReady", Name = "NotReady")]

    [TemplateVisualState(GroupName="AcqusitionStates",Name="Unkonwn")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Idle")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Invalid")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Working")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Initializing")]
    public class WindPartStatePanel : Control
    {
        
        #region Declaration
        /// <summary>
        /// Plain int defaulting to 0, with no callback; no visual state depends on it.
        /// </summary>
        public static readonly DependencyProperty ErrorByteProperty =
            DependencyProperty.Register("ErrorByte", typeof(int), typeof(WindPartStatePanel),
                new UIPropertyMetadata(0));
        /// <summary>
        /// The temperatures and the current default to NaN rather than 0 and change no state when
        /// set.
        /// </summary>
        public static readonly DependencyProperty Temperature1Property =
            DependencyProperty.Register("Temperature1", typeof(float), typeof(WindPartStatePanel),
                new UIPropertyMetadata(float.NaN));
        public static readonly DependencyProperty Temperature2Property =
            DependencyProperty.Register("Temperature2", typeof(float), typeof(WindPartStatePanel),
                new UIPropertyMetadata(float.NaN));
        public static readonly DependencyProperty CurrentProperty =
            DependencyProperty.Register("Current", typeof(float), typeof(WindPartStatePanel),
                new UIPropertyMetadata(float.NaN));
        public static readonly DependencyProperty IsReadyProperty =
            DependencyProperty.Register("IsReady", typeof(bool), typeof(WindPartStatePanel),
                new UIPropertyMetadata(false,OnIsReadyPropertyChanged));
        /// <summary>
        /// Defaults to null. Nothing here requires Resolution to be one of these values; the two
        /// properties are set independently.
        /// </summary>
        public static readonly DependencyProperty ResolutionSelectionsProperty =
            DependencyProperty.Register("ResolutionSelections", typeof(float[]), typeof(WindPartStatePanel),
                new UIPropertyMetadata(null));

        /// <summary>
        /// Defaults to 30f. It has no change callback, so setting it raises no event from this
        /// class.
        /// </summary>
        public static readonly DependencyProperty ResolutionProperty =
          DependencyProperty.Register("Resolution", typeof(float), typeof(WindPartStatePanel), 
          new UIPropertyMetadata(30f)); 

        /// <summary>
        /// Defaults to IDLE, and the callback fires only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty AcquisitionStatuProperty =
            DependencyProperty.Register("AcquisitionStatu", typeof(ItemStatu), typeof(WindPartStatePanel),
            new FrameworkPropertyMetadata(ItemStatu.IDLE, OnAcquisitionStatuPropertyChanged));
        
        private bool _templated = false;
        #endregion

        #region Properties
        public int ErrorByte
        {
            get { return (int)GetValue(ErrorByteProperty); }
            set { SetValue(ErrorByteProperty, value); }
        }

        public float Temperature1
        {
            get { return (float)GetValue(Temperature1Property); }
            set { SetValue(Temperature1Property, value); }
        }

        public float Temperature2
        {
            get { return (float)GetValue(Temperature2Property); }
            set { SetValue(Temperature2Property, value); }
        }

        public float Current
        {
            get { return (float)GetValue(CurrentProperty); }
            set { SetValue(CurrentProperty, value); }
        }

        public bool IsReady
        {
            get { return (bool)GetValue(IsReadyProperty); }
            set { SetValue(IsReadyProperty, value); }
        }
        /// <summary>
        /// Registered on this type, so the sender is the panel whose IsReady changed.
        /// </summary>
        private static void OnIsReadyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as WindPartStatePanel).UpdateIsReadyVisual();
        }
        private void UpdateIsReadyVisual()
        {
            // true selects Ready and false selects NotReady, with transitions enabled.
            if (IsReady)
                VisualStateManager.GoToState(this, "Ready", true);
            else
                VisualStateManager.GoToState(this, "NotReady", true);
        }


        public float[] ResolutionSelections
        {
            get { return (float[])GetValue(ResolutionSelectionsProperty); }
            set { SetValue(ResolutionSelectionsProperty, value); }
        }

        [Category("Parameters")]
        public float Resolution
        {
            get { return (float)GetValue(ResolutionProperty); }
            set { SetValue(ResolutionProperty, value); }
        }        

        [Category("Acqusition State")]
        public ItemStatu AcquisitionStatu
        {
            get { return (ItemStatu)GetValue(AcquisitionStatuProperty); }
            set { SetValue(AcquisitionStatuProperty, value); }
        }
        /// <summary>
        /// Like the IsReady callback, this just forwards to the instance method that picks the
        /// state.
        /// </summary>
        private static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as WindPartStatePanel).UpdateState();
        }
        private void UpdateState()
        {
            // The same mapping as AcquisitionStatuControl: for example, INITIALIZING goes to
            // Initializing, and any unlisted value goes to Unkonwn.
            switch (AcquisitionStatu)
            {
                case ItemStatu.IDLE:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;
                case ItemStatu.INVALID:
                    VisualStateManager.GoToState(this, "Invalid", true);
                    break;
                case ItemStatu.INITIALIZING:
                    VisualStateManager.GoToState(this, "Initializing", true);
                    break;
                case ItemStatu.WORKING:
                    VisualStateManager.GoToState(this, "Working", true);
                    break;
                default:
                    VisualStateManager.GoToState(this, "Unkonwn", true);
                    break;
            }
        }
        #endregion


        #region Template Handler Functions

        /// <summary>
        /// No template parts are looked up here; the method only refreshes both state groups. They
        /// are independent, so the order of the two calls doesn't change the result.
        /// </summary>
        public override void OnApplyTemplate()
        {
            UpdateIsReadyVisual();
            UpdateState();
        }
        #endregion

        static WindPartStatePanel()
        {
            // Makes WPF use the theme style keyed by WindPartStatePanel, which must define the
            // listed visual states.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindPartStatePanel),
                new FrameworkPropertyMetadata(typeof(WindPartStatePanel)));
        
        }
    }
}
