/*
 * A License whose LicenseKey getter returns a fixed literal and whose Dispose releases nothing.
 */
using System.ComponentModel;

namespace LogicNP.EZShellExtensions;
public class EZLicense : License
{
  public EZLicense()
  {
  }

  public override string LicenseKey
  {
    get
    {
      return "";
    }
  }

  public override void Dispose()
  {
  }
}
