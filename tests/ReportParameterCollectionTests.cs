/*
 * Checks the report parameter collection without the web host: lookup by name, setting values,
 * cloning, merging a given collection into one the report engine reports, and converting a
 * hashtable. The assembly attribute runs all test classes one after another, because they share
 * the running application, the static configuration and the export folder.
 */
using System;
using System.Collections;
using Welririx.Core.Report.Management;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.ReportManagement.Tests
{
  public class ReportParameterCollectionTests
  {
    /// <summary>
    /// Every helper parameter is required and typed int, so a test changes only what it checks.
    /// </summary>
    private static ReportParameterCollection Parameters(params string[] names)
    {
      ReportParameterCollection parameters = new ReportParameterCollection();
      foreach (string name in names)
        parameters.Add(new ReportParameter(name) { IsRequired = true, Type = typeof(int) });
      return parameters;
    }

    [Fact]
    public void SetTakesEachItemOfAListAndNullAsNoValue()
    {
      ReportParameterCollection parameters = Parameters("ACT_KEYS", "BRANCH");

      // The name is looked up without regard to case, and an array sets each of its items as a
      // separate value.
      parameters.Set("act_keys", new object[] { "12", "13" });
      parameters.Set("BRANCH", "North");
      // Setting null clears the earlier value and does not add null as a value.
      parameters.Set("BRANCH", null);

      Assert.Equal(new[] { "12", "13" }, parameters["ACT_KEYS"].ToStringArray());
      Assert.True(parameters["ACT_KEYS"].IsValueSatified);
      Assert.Empty(parameters["BRANCH"].Values);
      Assert.False(parameters.IsRequiredParametersSatisfied);
      // An unknown name gives null and does not throw.
      Assert.Null(parameters["MISSING"]);
    }

    [Fact]
    public void CloneLeavesTheOriginalUnchanged()
    {
      ReportParameterCollection original = Parameters("ACT_PK");
      original.Set("ACT_PK", 1);

      // The clone must not share values, flags or membership with the original, which the three
      // asserts check one by one.
      ReportParameterCollection clone = (ReportParameterCollection)original.Clone();
      clone.Set("ACT_PK", 2);
      clone["ACT_PK"].IsRequired = false;
      clone.Add(new ReportParameter("NEW"));

      Assert.Equal(new[] { "1" }, original["ACT_PK"].ToStringArray());
      Assert.True(original["ACT_PK"].IsRequired);
      Assert.False(original.Contains("NEW"));
    }

    [Fact]
    public void MergeTakesValuesRequirementAndPromptButKeepsTheType()
    {
      ReportParameterCollection engine = Parameters("ACT_PK", "FROM_DATE");
      engine["FROM_DATE"].IsRequired = false;
      // EXTRA does not exist in the engine's collection, and the merge adds it with its value.
      ReportParameterCollection given = Welririx.Core.Report.Management.Common.Convert.ConvertParametersToReportParameters(new Hashtable { { "ACT_PK", "7" }, { "EXTRA", "x" } });
      given.Add(new ReportParameter("FROM_DATE") { IsRequired = true, DisplayName = "Statement from" });

      // Values, IsRequired and DisplayName come from the given collection, but the engine's int
      // type stays.
      engine.MergeReportParameters(given);

      Assert.Equal(new[] { "7" }, engine["ACT_PK"].ToStringArray());
      Assert.Equal(typeof(int), engine["ACT_PK"].Type);
      Assert.True(engine["FROM_DATE"].IsRequired);
      Assert.Equal("Statement from", engine["FROM_DATE"].DisplayName);
      Assert.Equal(new[] { "x" }, engine["EXTRA"].ToStringArray());
      // FROM_DATE became required by the merge but has no value yet.
      Assert.False(engine.IsRequiredParametersSatisfied);

      engine.Set("FROM_DATE", new DateTime(2026, 1, 2));
      Assert.True(engine.IsRequiredParametersSatisfied);
    }

    [Fact]
    public void ConvertGivesAnEmptyCollectionForNull()
    {
      Assert.Empty(Welririx.Core.Report.Management.Common.Convert.ConvertParametersToReportParameters(null));
    }
  }
}
