using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Welririx.Core.Report.Management
{
  /// <summary>
  /// A report parameter: its name, prompt, data type, values and whether the report needs a value.
  /// </summary>
  public class ReportParameter
  {
    /// <summary>
    /// Name of the parameter in the report.
    /// </summary>
    public string ParameterName { get; private set; }

    /// <summary>
    /// Prompt shown to the user.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Data type: bool, String, DateTime, int or float.
    /// </summary>
    public Type Type { get; set; }

    /// <summary>
    /// Values; a multi-valued parameter has several.
    /// </summary>
    public List<object> Values { get; private set; }

    /// <summary>
    /// True if the report cannot run without a value.
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// True once a value was given, by the caller, the calling screen or the options dialog.
    /// </summary>
    public bool IsValueSatified { get; set; }

    public ReportParameter(string parameterName)
    {
      ParameterName = parameterName;
      Type = typeof(String);
      Values = new List<object>();
    }

    /// <summary>
    /// Values as strings, the form the report server takes.
    /// </summary>
    public string[] ToStringArray()
    {
      return Values.Select(value => System.Convert.ToString(value, CultureInfo.InvariantCulture)).ToArray();
    }

    internal ReportParameter Clone()
    {
      ReportParameter parameter = (ReportParameter)MemberwiseClone();
      parameter.Values = new List<object>(Values);
      return parameter;
    }
  }
}
