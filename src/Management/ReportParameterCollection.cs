using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welririx.Core.Report.Management
{
  /// <summary>
  /// Report parameters, looked up by name without regard to case.
  /// </summary>
  public class ReportParameterCollection : List<ReportParameter>, ICloneable
  {
    public ReportParameterCollection()
    {
    }

    private ReportParameterCollection(IEnumerable<ReportParameter> parameters) : base(parameters)
    {
    }

    /// <summary>
    /// The parameter of that name, or null when there is none.
    /// </summary>
    public ReportParameter this[string parameterName]
    {
      get
      {
        return Find(item => String.Equals(item.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
      }
    }

    /// <summary>
    /// True when every required parameter has been given a value.
    /// </summary>
    public bool IsRequiredParametersSatisfied
    {
      get
      {
        return this.All(item => !item.IsRequired || item.IsValueSatified);
      }
    }

    public bool Contains(string parameterName)
    {
      return this[parameterName] != null;
    }

    /// <summary>
    /// Replaces the values of an existing parameter: an array or list gives one value per item,
    /// null gives none. The parameter is satisfied when it has a value.
    /// </summary>
    public ReportParameter Set(string parameterName, object value)
    {
      ReportParameter parameter = this[parameterName];
      parameter.Values.Clear();
      if (value is ICollection)
      {
        parameter.Values.AddRange(((ICollection)value).Cast<object>());
      }
      else if (value != null)
      {
        parameter.Values.Add(value);
      }
      parameter.IsValueSatified = parameter.Values.Count > 0;
      return parameter;
    }

    /// <summary>
    /// Takes the given parameters in: a new name is added, a satisfied one replaces the values of
    /// the same name, a required one makes it required, and a prompt replaces its prompt. The
    /// data type stays the one this collection has.
    /// </summary>
    public void MergeReportParameters(ReportParameterCollection parameters)
    {
      foreach (ReportParameter parameter in parameters)
      {
        ReportParameter existing = this[parameter.ParameterName];
        if (existing == null)
        {
          Add(parameter.Clone());
          continue;
        }
        if (parameter.IsValueSatified)
        {
          List<object> values = new List<object>(parameter.Values);
          existing.Values.Clear();
          existing.Values.AddRange(values);
          existing.IsValueSatified = true;
        }
        existing.IsRequired |= parameter.IsRequired;
        if (parameter.DisplayName != null)
        {
          existing.DisplayName = parameter.DisplayName;
        }
      }
    }

    /// <summary>
    /// A deep copy: changing it leaves this collection as it is.
    /// </summary>
    public object Clone()
    {
      return new ReportParameterCollection(this.Select(item => item.Clone()));
    }
  }
}
