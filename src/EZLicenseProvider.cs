/*
 * Hands the component licensing system a license: at design time it stores a pooled string as the
 * saved key for InfoTipExtension, otherwise it reads that saved key back, and in both modes it
 * returns a new EZLicense.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using Interop;

namespace LogicNP.EZShellExtensions;
public class EZLicenseProvider : LicenseProvider
{
  public EZLicenseProvider()
  {
  }

  public override License GetLicense(
    LicenseContext context,
    Type type,
    object instance,
    bool allowExceptions)
  {
    if (context.UsageMode == LicenseUsageMode.Designtime)
    {
      string licenseString = StringPool.GetString(10709);
      context.SetSavedLicenseKey(typeof (InfoTipExtension), licenseString);
    }
    else
    {
      context.GetSavedLicenseKey(typeof (InfoTipExtension), (Assembly) null);
    }
    return (License) new EZLicense();
  }
}
