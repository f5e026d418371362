/*
 * Wraps the web service's two SOAP operations, a version check and an error report, in wrapped
 * message contracts, and hides those contract objects behind plain methods. Each public method
 * fills a request object and calls the matching explicit interface member, which forwards to
 * ClientBase's channel. The public method then unwraps the response. Each call runs with the
 * thread's synchronization context cleared, and the context is put back afterwards.
 */
namespace DatabaseAssessmentTool.DatService
{
    using System.ServiceModel;

    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckVersion", WrapperNamespace="http://www.ellatia.com", IsWrapped=true)]
    public partial class CheckVersionRequest {
        
        /// <summary>
        /// Order 0 makes the version string the only element inside the CheckVersion wrapper.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.ellatia.com", Order=0)]
        public string version;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckVersionResponse", WrapperNamespace="http://www.ellatia.com", IsWrapped=true)]
    public partial class CheckVersionResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.ellatia.com", Order=0)]
        public bool CheckVersionResult;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LogError", WrapperNamespace="http://www.ellatia.com", IsWrapped=true)]
    public partial class LogErrorRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.ellatia.com", Order=0)]
        public string report;
        
        /// <summary>
        /// Order puts the screenshot after the report inside the wrapper; ExceptionHandler passes
        /// null here when the user leaves the screenshot out.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.ellatia.com", Order=1)]
        public byte[] screenshot;
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="LogErrorResponse", WrapperNamespace="http://www.ellatia.com", IsWrapped=true)]
    public partial class LogErrorResponse {
    }

    /// <summary>
    /// The web service's client; its endpoint is the "DatService.DatServicesSoap" client
    /// endpoint of the program's app.config.
    /// </summary>
    public partial class DatServicesSoapClient : System.ServiceModel.ClientBase<DatServicesSoap>, DatServicesSoap {
        
        /// <summary>
        /// The parameterless ClientBase constructor takes the endpoint from configuration, as the
        /// class summary says.
        /// </summary>
        public DatServicesSoapClient() {
        }
        
        /// <summary>
        /// This is an explicit interface implementation, so it is reachable only through a
        /// DatServicesSoap reference. That is why the public overloads below cast this before
        /// calling it.
        /// </summary>
        CheckVersionResponse DatServicesSoap.CheckVersion(CheckVersionRequest request) {
            return base.Channel.CheckVersion(request);
        }
        
        /// <summary>
        /// Makes the call without the caller's synchronization context: on a Windows Forms thread,
        /// Mono's channel at times waits for it until the call times out.
        /// </summary>
        private static T WithoutSynchronizationContext<T>(System.Func<T> call) {
            System.Threading.SynchronizationContext context = System.Threading.SynchronizationContext.Current;
            // The context is cleared only for the duration of the call and only on the current
            // thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            try {
                return call();
            }
            finally {
                // Restoring in finally means that an exception from the call, such as a timeout or
                // a fault, still leaves the thread with its original context.
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            }
        }
        
        public bool CheckVersion(string version) {
            CheckVersionRequest inValue = new CheckVersionRequest();
            inValue.version = version;
            // Without the cast, overload resolution would only see the public
            // CheckVersion(string), which cannot take a CheckVersionRequest.
            CheckVersionResponse retVal = WithoutSynchronizationContext(() => ((DatServicesSoap)(this)).CheckVersion(inValue));
            return retVal.CheckVersionResult;
        }
        
        LogErrorResponse DatServicesSoap.LogError(LogErrorRequest request) {
            return base.Channel.LogError(request);
        }
        
        public void LogError(string report, byte[] screenshot) {
            LogErrorRequest inValue = new LogErrorRequest();
            inValue.report = report;
            inValue.screenshot = screenshot;
            // The response carries no data, so the lambda's result is thrown away; a fault from
            // the service reaches the caller as an exception.
            WithoutSynchronizationContext(() => ((DatServicesSoap)(this)).LogError(inValue));
        }
    }
}
