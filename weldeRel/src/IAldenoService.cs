using System;
using System.ServiceModel;
using weldeRel.Classes.AldenoTool;

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "3.0.0.0")]
[ServiceContract(ConfigurationName = "IAldenoService")]
public interface IAldenoService
{
    [OperationContract(Action = "http://tempuri.org/IAldenoService/GetServers", ReplyAction = "http://tempuri.org/IAldenoService/GetServersResponse")]
    AldenoServerRegistration[] GetServers(String username, String password);
    [OperationContract(Action = "http://tempuri.org/IAldenoService/GetLatestVersion", ReplyAction = "http://tempuri.org/IAldenoService/GetLatestVersionResponse")]
    AldenoUpdateInfo GetLatestVersion(String registrationKey, String language, Int32 majorVersion);
    [OperationContract(Action = "http://tempuri.org/IAldenoService/GetLatestUpdate", ReplyAction = "http://tempuri.org/IAldenoService/GetLatestUpdateResponse")]
    AldenoUpdateStream GetLatestUpdate(AldenoUpdateRequest request);
    [OperationContract(Action = "http://tempuri.org/IAldenoService/GetAmpExpiration", ReplyAction = "http://tempuri.org/IAldenoService/GetAmpExpirationResponse")]
    DateTime GetAmpExpiration(String registrationKey);
    [OperationContract(Action = "http://tempuri.org/IAldenoService/IsRegKeyBlacklisted", ReplyAction = "http://tempuri.org/IAldenoService/IsRegKeyBlacklistedResponse")]
    Boolean IsRegKeyBlacklisted(String registrationKey);
}
