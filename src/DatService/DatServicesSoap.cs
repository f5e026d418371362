using DatabaseAssessmentTool.DatService;
using System;

namespace DatabaseAssessmentTool.DatService
{
    using System.ServiceModel;


    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.ellatia.com", ConfigurationName="DatService.DatServicesSoap")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public interface DatServicesSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ellatia.com/CheckVersion", ReplyAction="*")]
        CheckVersionResponse CheckVersion(CheckVersionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.ellatia.com/LogError", ReplyAction="*")]
        LogErrorResponse LogError(LogErrorRequest request);
    }
}
