/*
 * Collects values for required report parameters in a modal window and hands the outcome back to
 * the parent applet through parent state. InitView stores a clone of the parameters in state,
 * sizes the window from the missing-value count and opens it. InitialLoad then builds one input
 * control per required, unsatisfied parameter. ShowReportRule_Click reads those controls back,
 * fills the parameters and saves an OK ReportOptionsReturn. The cancel handler and CleanUp save a
 * Cancel return instead. Controls and parameters are matched only by the ID "option_" +
 * ParameterName, and both passes use the same filter and order.
 */
using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core.Report.Management;
using Welririx.Core.Report.Management.ReportProviderInterfaces.Core;


namespace Welririx.Core.ReportManagement
{
    /// <summary>
    /// Carries the outcome of the options window to the parent, which reads it under
    /// ParentReportOptionsReturnStateId.
    /// </summary>
    public class ReportOptionsReturn
    {
        public enum WindowResult
        {
            Cancel = 0,
            OK = 1
        }

        public WindowResult Result { get; set; }

        public ReportParameterCollection Parameters { get; set; }

        public ReportOptionsReturn(WindowResult windowResult, ReportParameterCollection parameters)
        {
            this.Result = windowResult;
            this.Parameters = parameters;
        }

        /// <summary>
        /// Used for Cancel. Parameters stays null, so a reader must check Result before using
        /// Parameters.
        /// </summary>
        public ReportOptionsReturn(WindowResult windowResult)
        {
            this.Result = windowResult;
            this.Parameters = null;
        }
    }

    ///<summary>
    ///Report Viewer Options Applet Class
    ///</summary>
    public class ReportOptionsApplet : ChildVisualApplet
    {
        private const string ParametersStateId = "Parameters";
        /// <summary>
        /// Key in the parent's state that ShowReportRule_Click, CancelRule_Click and CleanUp each
        /// write a ReportOptionsReturn to.
        /// </summary>
        private const string ParentReportOptionsReturnStateId = "ReportOptionsReturn";
        private const int MaxWindowHeight = 600;
        private const int MinWindowHeight = 200;

        protected override string PageUrl
        {
            get 
            { 
                return PagePath + "/ReportOptions.aspx"; 
            }
        }

        #region Properties

        /// <summary>
        /// Reads the collection InitView stored. ShowReportRule_Click changes the parameters in
        /// this stored collection, and this collection is what is returned to the parent.
        /// </summary>
        private ReportParameterCollection Parameters
        {
            get { return GetStateValue<ReportParameterCollection>(ParametersStateId); }
        }

        #endregion
        
        public Result InitView(ReportParameterCollection parameters)
        {
            Result result = Result.Success;
            try
            {
                // Later steps read and change this Clone result, not the caller's collection.
                ReportParameterCollection items = parameters.Clone() as ReportParameterCollection;
                SaveStateValue(ParametersStateId, items);

                // The height counts parameters with no values, while AddOptions filters on
                // IsValueSatified, so the two counts can differ.
                int requiredParametersMissingCount = parameters.Where(item => item.IsRequired == true && item.Values.Count == 0).Count();
                // Each missing parameter adds 34 pixels. The total is clamped to 200–600, then 200
                // is added. Three missing gives 102, raised to 200, for 400. Twenty missing gives
                // 680, cut to 600, for 800.
                int windowHeight = requiredParametersMissingCount * 34;
                windowHeight = windowHeight < MinWindowHeight ? MinWindowHeight : windowHeight;
                windowHeight = windowHeight > MaxWindowHeight ? MaxWindowHeight : windowHeight;
                windowHeight += MinWindowHeight;

                // Width is fixed at 350; only the height varies.
                result = OpenModalWindow(PageUrl, 350, windowHeight, LoadLocalString("ReportOptionsTitle"));
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }
            return result;
        }

        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            try
            {
                AddOptions();
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }
            return result;
        }

        private void AddOptions()
        {
            // Must match the filter and ordering in ShowReportRule_Click so every control built
            // here is read back there.
            IOrderedEnumerable<ReportParameter> reportParameters = Parameters.Where(item => item.IsRequired == true && item.IsValueSatified == false).OrderBy(item => item.ParameterName.ToLower());
            foreach (ReportParameter parameter in reportParameters)
            {
                
                // Chooses the input by parameter type. DateTime edit boxes get a popup button, and
                // any type not listed falls back to general text.
                if (parameter.Type == typeof(bool))
                {
                    AddCheckBox(parameter);
                }
                else if (parameter.Type == typeof(String))
                {
                    AddEditBox(parameter, EditBox.TextFormats.GeneralText);
                }
                else if (parameter.Type == typeof(DateTime))
                {
                    AddEditBox(parameter, EditBox.TextFormats.DateTime, true);
                }
                else if (parameter.Type == typeof(int))
                {
                    AddEditBox(parameter, EditBox.TextFormats.Integer);
                }
                else if (parameter.Type == typeof(float))
                {
                    AddEditBox(parameter, EditBox.TextFormats.Float);
                }
                else
                {
                    AddEditBox(parameter, EditBox.TextFormats.GeneralText);
                }
            }
        }

        private void AddCheckBox(ReportParameter parameter)
        {
            // If "gaOptions" is not found, the null group area throws. InitialLoad then catches
            // this and returns an error Result.
            GroupArea ctrlGroupArea = FindControl("gaOptions") as GroupArea;

            Welririx.UI.Web.Controls.CheckBox ctrlCheckBox = new Welririx.UI.Web.Controls.CheckBox();
            ctrlCheckBox.Text = parameter.DisplayName;
            // This ID must match the one ShowReportRule_Click passes to GetControlValue.
            ctrlCheckBox.ID = "option_" + parameter.ParameterName;
            ctrlCheckBox.Width = Unit.Parse("300px");

            ctrlGroupArea.PositionedControls.AddControlRow(ctrlCheckBox);
        }

        private void AddEditBox(ReportParameter parameter, EditBox.TextFormats format) 
        {
            AddEditBox(parameter, format, false);
        }

        private void AddEditBox(ReportParameter parameter, EditBox.TextFormats format, bool hasPopupButton)
        {
            GroupArea ctrlGroupArea = FindControl("gaOptions") as GroupArea;

            EditBox ctrlEditBox = new EditBox();
            ctrlEditBox.LabelText = parameter.DisplayName;
            // Every edit box is marked required, since only required parameters are shown.
            ctrlEditBox.Required = true;
            ctrlEditBox.FormatType = format;
            ctrlEditBox.HasPopupButton = hasPopupButton;
            ctrlEditBox.LabelOffset = new Unit(150);
            ctrlEditBox.ID = "option_" + parameter.ParameterName;
            ctrlEditBox.Width = Unit.Parse("300px");

            ctrlGroupArea.PositionedControls.AddControlRow(ctrlEditBox);
        }

        public Result ShowReportRule_Click()
        {
            Result result = Result.Success;
            // If validation fails, the method returns Success without saving or closing, so the
            // window stays open.
            if (ValidatePageControls())
            {
                IOrderedEnumerable<ReportParameter> reportParameters = Parameters.Where(item => item.IsRequired == true && item.IsValueSatified == false).OrderBy(item => item.ParameterName.ToLower());
                foreach (ReportParameter parameter in reportParameters)
                {
                    object value = GetControlValue("option_" + parameter.ParameterName);
                    // Replaces any existing values with the single value read from the control.
                    parameter.Values.Clear();
                    parameter.Values.Add(value);
                    // Marks the parameter satisfied so a later AddOptions pass would not list it
                    // again.
                    parameter.IsValueSatified = true;
                }

                // Saved after the loop so the parent receives the filled-in collection.
                SaveStateValueToParent(ParentReportOptionsReturnStateId, new ReportOptionsReturn(ReportOptionsReturn.WindowResult.OK, Parameters));
                result = CloseModalView(true);
            }

            return result;
        }

        public Result CancelRule_Click()
        {
            Result result = Result.Success;

            try
            {
                SaveStateValueToParent(ParentReportOptionsReturnStateId, new ReportOptionsReturn(ReportOptionsReturn.WindowResult.Cancel));
                result = CloseModalView(true);
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }
            return result;
        }

        /// <summary>
        /// Drops the stored parameter clone before the base clears its own state.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            ClearStateValue(ParametersStateId);

            base.CleanUpStateSettings();
        }

        public override Result CleanUp()
        {
            Result result = base.CleanUp();
            try
            {
                // Only when base cleanup succeeds does this write a Cancel return to the parent
                // and call the return delegate.
                if (result.IsSuccess)
                {
                    SaveStateValueToParent(ParentReportOptionsReturnStateId, new ReportOptionsReturn(ReportOptionsReturn.WindowResult.Cancel));
                    result = CallAppletReturnDelegate();
                }
            }
            catch (Exception ex)
            {
                result = new Result(-1, ResultSeverity.Error, ex);
            }
            return result;
        }
    }
}
