using System;
using System.ServiceProcess;
using weldeRel.Util;

namespace weldeRel.Classes.Util {
  public static class StartStopServerUtil {
    /// <summary>
    /// This one 60-second limit applies separately to the stop wait and to the start wait, so a
    /// restart can take up to two minutes.
    /// </summary>
    private static readonly TimeSpan ServiceTimespan = TimeSpan.FromSeconds(60);

    public static void StopService(string serviceName) {
      var scmServ = new ServiceController(serviceName);
      if (scmServ.Status == ServiceControllerStatus.Stopped)
        return;
      scmServ.Stop();
      scmServ.WaitForStatus(ServiceControllerStatus.Stopped, ServiceTimespan);
    }

    public static void StartService(string serviceName) {
      var scmServ = new ServiceController(serviceName);
      if (scmServ.Status == ServiceControllerStatus.Running)
        return;
      scmServ.Start();
      scmServ.WaitForStatus(ServiceControllerStatus.Running, ServiceTimespan);
    }

    /// <summary>
    /// Gets current status of a service by name.  Will return false if  
    /// Service is stopped, starting, or stopping.
    /// </summary>
    /// <param name="name">short service name</param>
    /// <returns>true if service is running.</returns>
    public static bool IsServiceRunning(string name) {
      try {
        var sc = new ServiceController(name);
        // Any exception, such as an unknown service name, is reported as not running rather than
        // passed on to the caller.
        return (sc != null && sc.Status == ServiceControllerStatus.Running);
      } catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// Restarts only a server that is already running, so this never starts a stopped one. Failures
    /// are logged and swallowed.
    /// </summary>
    public static void RestartServer() {
      try {
        if (!IsServiceRunning("sybeLix 5 Server"))
          return;
        StopService("sybeLix 5 Server");
        StartService("sybeLix 5 Server");
      } catch (Exception ex) {
        DebugLogger.WriteExceptionWithComments(ex, string.Format("Error attempting to start service: {0}", "sybeLix 5 Server"));
      } 
    }
  } // StartStopServerUtil class
} // namespace
