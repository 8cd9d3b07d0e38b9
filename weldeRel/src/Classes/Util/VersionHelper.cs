/*
 * Reads the VersionString property of one fixed MSI product code through msi.dll into a
 * preallocated buffer. Any exception is logged and turned into null.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using weldeRel.Util;

namespace weldeRel.Classes.Util {
  public static class VersionHelper {
    [DllImport("msi.dll", CharSet = CharSet.Unicode)]
    private static extern Int32 MsiGetProductInfo(string product, string property, [Out] StringBuilder valueBuf, ref Int32 len);

    public static string GetInstalledMsiVersion() {
      try {
        // len is passed by ref both ways: it goes in as the buffer capacity and comes back as the
        // number of characters written.
        Int32 buflen = 11512;
        StringBuilder sb = new StringBuilder(buflen);
        MsiGetProductInfo("{87CF84B5-A4DD-4CFD-834A-8C303A72F039}", "VersionString", sb, ref buflen);
        return sb.ToString();
      } catch (Exception ex) {
        DebugLogger.WriteExceptionWithComments(ex, "Cannot get msi version");
        return (null);
      }
    }
  }
}
