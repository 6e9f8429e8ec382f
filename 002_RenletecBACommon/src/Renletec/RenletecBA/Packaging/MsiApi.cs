/*
 * Wraps two Windows Installer helpers. One asks the installer for products related to an upgrade
 * code and returns the first version it can parse. The other maps the button bits of an installer
 * message hint to a WPF MessageBoxButton.
 */
using System;
using System.Windows;
using System.Text;

namespace Renletec.RenletecBA.Packaging
{
  public static class MsiApi
  {
    public static Version GetRelatedProductVersion(Guid upgardeCode)
    {
      if (Guid.Empty == upgardeCode)
        return null;

      StringBuilder productCode = new StringBuilder(512);
      StringBuilder versionValue = new StringBuilder(512);

      // The "B" format gives the braced form {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
      string upgradeCode = upgardeCode.ToString("B");

      int index = 0;
      try
      {
        // The loop moves to the next related product on each pass and ends when the call stops
        // returning success. The first product whose VersionString parses is returned; any
        // exception ends the search with null.
        while (WindowsInstallerApi.ERROR_SUCCESS == SafeNativeMethods.MsiEnumRelatedProducts(
            upgradeCode,
            0,
            index++,
            productCode))
        {
          // The buffer size is reset on each pass because the call passes it by ref and can change
          // it.
          int cch = 512;

          const string kVersionPropertyName = "VersionString";
          if (WindowsInstallerApi.ERROR_SUCCESS == SafeNativeMethods.MsiGetProductInfo(
              productCode.ToString(),
              kVersionPropertyName,
              versionValue,
              ref cch))
          {
            Version version;
            if (Version.TryParse(versionValue.ToString(), out version))
              return version;
          }
        }
      }
      catch (Exception)
      {
      }

      return null;
    }

    public static MessageBoxButton UIHintToMessageBoxButton(int hint)
    {
      MessageBoxButton res = MessageBoxButton.OK;
      // Only the lowest four bits choose the buttons, so 0x35 is matched as 0x05; a value that
      // matches no case stays OK.
      switch (hint & 0x0f )
      {
      case (int)WindowsInstallerApi.ResultDisplay.OK:
        res = MessageBoxButton.OK;
        break;

      case (int)WindowsInstallerApi.ResultDisplay.OKCancel:
        res = MessageBoxButton.OKCancel;
        break;

      case (int)WindowsInstallerApi.ResultDisplay.YesNoCancel:
        res = MessageBoxButton.YesNoCancel;
        break;

      case (int)WindowsInstallerApi.ResultDisplay.YesNo:
        res = MessageBoxButton.YesNo;
        break;
      }

      return res;
    }
  }
}
