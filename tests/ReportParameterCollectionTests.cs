using Welririx.Core.Report.Management;
using Xunit;

namespace Welririx.ReportManagement.Tests
{
  public class ReportParameterCollectionTests
  {
    [Fact]
    public void Smoke()
    {
      Assert.Empty(Welririx.Core.Report.Management.Common.Convert.ConvertParametersToReportParameters(null));
    }
  }
}
