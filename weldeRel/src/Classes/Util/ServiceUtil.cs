/*
 * Controls Windows services by their short name. Startup type is changed by writing the Start
 * value straight into the service's registry key, and that path reports any failure as false.
 * Starting and stopping go through ServiceController, and its exceptions reach the caller.
 * TryStartLongRunningService restarts a service that is already running and then polls until it
 * settles.
 */
using System;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using Microsoft.Win32;
using weldeRel.Util;

namespace weldeRel.Classes.Util {
  public static class ServiceUtil {
    public static bool TryStartLongRunningService(string name) {
      return (TryStartLongRunningService(name, TimeSpan.FromMinutes(5)));
    }
    public static bool DisableService(string name) {
      return (SetServiceStartupType(name, 4));
    }
    public static bool EnableService(string name) {
      return SetServiceStartupType(name, 2);
    }
    /// <summary>
    /// Opens the key under HKLM for writing. If the key is missing, OpenSubKey returns null and
    /// SetValue throws. That failure, or a lack of rights, is logged and returned as false.
    /// </summary>
    private static bool SetServiceStartupType(string name, int status) {
      try {
        RegistryKey rkey = Registry.LocalMachine.OpenSubKey(
          "SYSTEM\\CurrentControlSet\\Services\\" + name, true);
        rkey.SetValue("Start", status);
        return (true);
      } catch (Exception ex) {
        DebugLogger.WriteExceptionWithComments(ex, string.Format(
          "Cannot set status {0} for service {1}", status, name));
        return (false);
      }
    } // SetServiceStartupType
      
    /// <summary>
    /// Stops a running service first, so the call always ends in a fresh start. If the service does
    /// not reach Stopped within 15 seconds, WaitForStatus throws out of this method.
    /// </summary>
    public static bool TryStartLongRunningService(string name, TimeSpan timeout) {
      var scmServ = new ServiceController(name);
      if (scmServ.Status == ServiceControllerStatus.Running) {
        scmServ.Stop();
        scmServ.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(15));
      }
      scmServ.Start();
      var start = DateTime.UtcNow;
      // Polls every 500 ms. Running gives true and Stopped gives false, and any pending state
      // keeps the loop going. With the 5-minute overload that is at most about 600 polls.
      while ((DateTime.UtcNow - start) < timeout) {
        System.Threading.Thread.Sleep(500);
        scmServ.Refresh();
        if (scmServ.Status == ServiceControllerStatus.Running)
          return (true);
        if (scmServ.Status == ServiceControllerStatus.Stopped)
          return (false);
      }
      // A final check after the timeout. A service still StartPending at this point yields false.
      return (scmServ.Status == ServiceControllerStatus.Running);
    } // TryStartLongRunningService
    
    /// <summary>
    /// Returns at once when the service is already Stopped. Otherwise WaitForStatus throws if the
    /// service has not stopped within the timeout.
    /// </summary>
    public static void StopService(string name, TimeSpan timeout) {
      var scmServ = new ServiceController(name);
      if (scmServ.Status == ServiceControllerStatus.Stopped)
        return;
      scmServ.Stop();
      scmServ.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
    } // StopService
    
    /// <summary>
    /// Mirrors StopService: it returns when the service is already Running, and otherwise throws if
    /// Running is not reached within the timeout.
    /// </summary>
    public static void StartService(string name, TimeSpan timeout) {
      var scmServ = new ServiceController(name);
      if (scmServ.Status == ServiceControllerStatus.Running)
        return;
      scmServ.Start();
      scmServ.WaitForStatus(ServiceControllerStatus.Running, timeout);
    } // StartService
      
    public static bool IsServiceInstalled(string serviceName) {
      // ServiceName is compared exactly, so only the short service name matches. A display name or
      // a different letter case does not.
      return ServiceController.GetServices().Any(s => s.ServiceName == serviceName);
    } // IsServiceInstalled
  } // ServiceUtil
} // namespace
