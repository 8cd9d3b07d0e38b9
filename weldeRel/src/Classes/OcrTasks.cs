namespace weldeRel.Classes
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="OcrTasks")]
    public interface OcrTasks
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/OcrTasks/GetOcrStatus", ReplyAction="http://tempuri.org/OcrTasks/GetOcrStatusResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        weldeRel.Commands.OcrStatus GetOcrStatus(int port);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/OcrTasks/Pause", ReplyAction="http://tempuri.org/OcrTasks/PauseResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void Pause(int port);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/OcrTasks/Run", ReplyAction="http://tempuri.org/OcrTasks/RunResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        void Run(int port);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/OcrTasks/GetRemainingCount", ReplyAction="http://tempuri.org/OcrTasks/GetRemainingCountResponse")]
        [System.ServiceModel.FaultContractAttribute(typeof(weldeRel.Commands.AldenoServerError))]
        long GetRemainingCount(int port);
    }
}
