/*
 * A templated WPF control that shows an acquisition status and a ready/not-ready flag as visual
 * states, and turns clicks on two template buttons into runs of bound routed commands.
 * OnApplyTemplate finds the named buttons, hooks their Click handlers, then pushes the current
 * property values into visual states. After that, the property-changed callbacks keep the states
 * in step. AcquisitionStatu drives the AcqusitionStates group and IsReady drives the
 * ConnectionStates group, each on its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace WindRemoter
{
    /// <summary>
    /// These names must match the template's VisualStates exactly, including the spellings Unkonwn
    /// and AcqusitionStates, because the code passes them as strings to GoToState; a mismatch makes
    /// GoToState return false and the visual stays unchanged.
    /// </summary>
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "Ready")]
    [TemplateVisualState(GroupName = "ConnectionStates", Name = "NotReady")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Unkonwn")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Idle")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Invalid")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Working")]
    [TemplateVisualState(GroupName="AcqusitionStates",Name="Initializing")]
    public class AcquisitionStatuControl : Control
    {
        #region Fileds
        /// <summary>
        /// Both buttons are filled in by OnApplyTemplate from the named template parts and stay
        /// null until a template is applied.
        /// </summary>
        private StartAcqusitionButton _btnStart;
        private StopAcquisitionButton _btnStop;
        private bool _templated = false;
        #endregion

        #region Register Dependency Property
        /// <summary>
        /// Both commands default to null; the click handlers check for null, so a button with no
        /// command bound does nothing.
        /// </summary>
        public static readonly DependencyProperty StartAcquisitionProperty =
            DependencyProperty.Register("StartAcquisition", typeof(RoutedUICommand), typeof(AcquisitionStatuControl),
                new FrameworkPropertyMetadata(null));
        public static readonly DependencyProperty StopAcquisitionProperty =
            DependencyProperty.Register("StopAcquisition", typeof(RoutedUICommand), typeof(AcquisitionStatuControl),
                new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to IDLE, but a default value never fires the change callback, so the initial
        /// Idle state is only applied by the UpdateState call in OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty AcquisitionStatuProperty =
            DependencyProperty.Register("AcquisitionStatu", typeof(LidarWare.Tools.ItemStatu), typeof(AcquisitionStatuControl),
            new FrameworkPropertyMetadata(LidarWare.Tools.ItemStatu.IDLE, OnAcquisitionStatuPropertyChanged));
        /// <summary>
        /// Energy and Frequency default to NaN rather than 0 and have no change callback, so they
        /// affect no visual state.
        /// </summary>
        public static readonly DependencyProperty EnergyProperty =
            DependencyProperty.Register("Energy", typeof(double), typeof(AcquisitionStatuControl),
            new FrameworkPropertyMetadata(double.NaN));
        public static readonly DependencyProperty FrequencyProperty =
           DependencyProperty.Register("Frequency", typeof(double), typeof(AcquisitionStatuControl),
           new FrameworkPropertyMetadata(double.NaN));


        /// <summary>
        /// Defaults to false; as with AcquisitionStatu, the callback runs only on a real change,
        /// never for the default.
        /// </summary>
        public static readonly DependencyProperty IsReadyProperty =
            DependencyProperty.Register("IsReady", typeof(bool), typeof(AcquisitionStatuControl),
                new UIPropertyMetadata(false, OnIsReadyPropertyChanged));

        #endregion

        #region Construction & Overrides
        public AcquisitionStatuControl()
        {

        }
        public override void OnApplyTemplate()
        {
            this._templated = true;

            // Parts are looked up by name in the template's namescope, with this control as the
            // templated parent.
            this._btnStart = this.Template.FindName("PART_StartButton", this) as StartAcqusitionButton;
            this._btnStop = this.Template.FindName("PART_StopButton", this) as StopAcquisitionButton;


            this._btnStart.Click += new RoutedEventHandler(_btnStart_Click);
            this._btnStop.Click += new RoutedEventHandler(_btnStop_Click);

            // Both groups are refreshed here because callbacks that fired before the template
            // existed had no states to go to, and default values fire no callback at all.
            this.UpdateState();
            this.OnIsReadyChanged();
        }


        private void _btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Execute with this control as the target raises the routed command from here, so it
            // bubbles up to whichever CommandBinding handles StopAcquisition; the parameter is
            // always null.
            if (this.StopAcquisition != null)
                this.StopAcquisition.Execute(null, this);
        }

        private void _btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Same routing as the stop button: the command starts at this control with a null
            // parameter.
            if (this.StartAcquisition != null)
                this.StartAcquisition.Execute(null, this);
        }
        #endregion

        #region AcqusitionStatu Property
        public RoutedUICommand StartAcquisition
        {
            get { return (RoutedUICommand)GetValue(StartAcquisitionProperty); }
            set { SetValue(StartAcquisitionProperty, value); }
        }
        public RoutedUICommand StopAcquisition
        {
            get { return (RoutedUICommand)GetValue(StopAcquisitionProperty); }
            set { SetValue(StopAcquisitionProperty, value); }
        }

        [Category("Acqusition State")]
        public LidarWare.Tools.ItemStatu AcquisitionStatu
        {
            get { return (LidarWare.Tools.ItemStatu)GetValue(AcquisitionStatuProperty); }
            set { SetValue(AcquisitionStatuProperty, value); }
        }
        /// <summary>
        /// Registered with this type as owner, so the sender is the control whose value changed.
        /// </summary>
        private static void OnAcquisitionStatuPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as AcquisitionStatuControl).UpdateState();
        }
        private void UpdateState()
        {
            // Maps each status to a state name, with transitions enabled. For example, WORKING
            // goes to Working, and any value not listed falls to the default branch and goes to
            // Unkonwn.
            switch (this.AcquisitionStatu)
            {
                case LidarWare.Tools.ItemStatu.IDLE:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;
                case LidarWare.Tools.ItemStatu.INVALID:
                    VisualStateManager.GoToState(this, "Invalid", true);
                    break;
                case LidarWare.Tools.ItemStatu.INITIALIZING:
                    VisualStateManager.GoToState(this, "Initializing", true);
                    break;
                case LidarWare.Tools.ItemStatu.WORKING:
                    VisualStateManager.GoToState(this, "Working", true);
                    break;
                default:
                    VisualStateManager.GoToState(this, "Unkonwn", true);
                    break;
            }
        }
        [Category("Acqusition State")]
        public double Energy
        {
            get { return (double)GetValue(EnergyProperty); }
            set { SetValue(EnergyProperty, value); }
        }

        [Category("Acqusition State")]
        public double Frequency
        {
            get { return (double)GetValue(FrequencyProperty); }
            set { SetValue(FrequencyProperty, value); }
        }
        #endregion

        #region Register Dependency Property For Connection
        [Category("Connection State")]
        public bool IsReady
        {
            get { return (bool)GetValue(IsReadyProperty); }
            set { SetValue(IsReadyProperty, value); }
        }
        private static void OnIsReadyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as AcquisitionStatuControl).OnIsReadyChanged();
        }

        private void OnIsReadyChanged()
        {
            // true selects Ready and false selects NotReady, both in the ConnectionStates group.
            if (this.IsReady)
                VisualStateManager.GoToState(this, "Ready", true);
            else
                VisualStateManager.GoToState(this, "NotReady", true);
        }
        #endregion

        static AcquisitionStatuControl()
        {
            // Pointing the default style key at this type makes WPF use the theme style keyed by
            // AcquisitionStatuControl, which supplies the template with the PART_ buttons.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AcquisitionStatuControl), 
                new FrameworkPropertyMetadata(typeof(AcquisitionStatuControl)));
        }
    }
}
