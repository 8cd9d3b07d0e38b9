/*
 * Calls public instance methods of winMainWindow.NativeMethodsApi by name, with requests that
 * arrive as dictionaries, and reports each outcome through RaiseEvent. Execute finds the method,
 * converts the named arguments to the declared parameter types, calls the method and attaches a
 * continuation to the Task it returns. OnComplete then raises the error name with the exception,
 * or the callback name with the result. Failures before the task starts are raised under the error
 * name too. Nothing is raised when the target name is blank or no handler is subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

using melvaLia.GUI.Client.UserControls;

namespace selnoTo.WorkflowIntegration
{
    public class WorkflowBrowserInteraction : INativeMethodsEvents
    {
        private readonly winMainWindow.NativeMethodsApi _nativeMethodsApi;

        public WorkflowBrowserInteraction(winMainWindow mainWindow)
        {
            _nativeMethodsApi = new winMainWindow.NativeMethodsApi(mainWindow);
        }

        public void Execute(Dictionary<string, object> args)
        {
            var methodName = args["methodName"] as string;
            var mArgs = args["params"] as Dictionary<string, object>;
            var callback = (string)args["callback"];
            var error = (string)args["error"];
            
            try
            {
                var methodInfo = typeof(winMainWindow.NativeMethodsApi).GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
                // Only methods that return Task or Task<T> can be called; property accessors and
                // other special-name methods are refused.
                if (methodInfo == null || methodInfo.IsSpecialName || !typeof(Task).IsAssignableFrom(methodInfo.ReturnType))
                {
                    throw new MissingMethodException(typeof(winMainWindow.NativeMethodsApi).Name, methodName);
                }
                // Values are taken from params by parameter name, in declaration order. A missing
                // key or a failed conversion throws and is reported as an error.
                var argsParams = methodInfo.GetParameters()
                    .OrderBy(p => p.Position)
                    .Select(p => Convert.ChangeType(mArgs[p.Name], p.ParameterType))
                    .ToArray();

                Task task = (Task)methodInfo.Invoke(_nativeMethodsApi, argsParams);

                task.ContinueWith(t => {OnComplete(t,callback,error);});
            }
            catch (Exception ex)
            {
                OnRaiseJsEvent(error, ex);
            }
        }
        
        private void OnComplete(Task t, string callback, string error)
        {
            if (t.IsFaulted)
            {
                OnRaiseJsEvent(error, t.Exception);
            }
            else
            {
                object result = null;
                // A non-generic Task has no result, so null is sent to the callback.
                if (t.GetType().IsGenericType)
                {
                    result = ((dynamic)t).Result;
                }
                OnRaiseJsEvent(callback, result);
            }
        }
                
        public event EventHandler<NatineMethodsEventArgs> RaiseEvent;

        private void OnRaiseJsEvent(string name, object argument)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            if (RaiseEvent != null)
            {
                RaiseEvent(this, new NatineMethodsEventArgs(name, argument));
            }
        }
    }
}
