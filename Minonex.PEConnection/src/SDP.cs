using System;
using System.Collections;
using Minonex.WVH;
using Minonex.ProvEngine.WWP;

namespace Minonex.PEConnection {
    #region Public Classes
    [Serializable()]
    public class ProvEngineConn : Proxy, IProvEngineConnProxy, IProvEngineConn, ILogin, IProvEngine
    {
        private LoginInfo m_LoginInfo = null;
        public LoginInfo Login
        {
            get { return(m_LoginInfo); }
        }

        public object CallPE(IMinonexProvEngineService peInvoker, Guid actionID, string method, object[] parameters)
        {
            try {
                // Requires SetLoginInfo to have run first; m_LoginInfo is null until then.
                return(peInvoker.Invoke(m_LoginInfo.user,
                                        m_LoginInfo.password,
                                        childName,
                                        actionID,
                                        method,
                                        parameters));
            } catch (Exception e) {
                object ed;
                try {
                    // Engine faults may carry serialized ExceptionDetails in the message; those
                    // are turned into SDPException so callers get the details.
                    ed = Lib.WVH.MinonexFormatter.Deserialize(e.Message);
                } catch {
                    // Rethrowing with "throw e" resets the stack trace to this point, unlike the
                    // bare "throw" below.
                    throw e; // not a serialized object, just throw the original exception
                }
                ExceptionDetails details = ed as ExceptionDetails;
                if (details != null) throw new SDPException(details);
                else throw;
            }

        }



        /// <summary>
        /// Call the method on the pe synchronously.
        /// </summary>
        /// <param name="method">Name of the method</param>
        /// <param name="parameters">List of parameters</param>
        /// <returns></returns>
        public override object InvokeMethod(string method, object[] parameters)
        {
            Guid actionID = Guid.NewGuid();

            IMinonexProvEngineService peInvoker = new MinonexProvEngineService();
            return(CallPE(peInvoker, actionID, method, parameters));
        }

        /// <summary>
        /// Call the method on the pe asynchronously.
        /// </summary>
        /// <param name="method">Name of the method</param>
        /// <param name="parameters">the object parameters</param>
        /// <returns></returns>
        /// <remarks>
        /// This method can be called multiple times and the results need to be queued up.
        /// </remarks>
        public override string InvokeMethodAsync(string method, object[] parameters)
        {
            Guid actionID = Guid.NewGuid();

            InvokeMethodDelegate pendingOperation = new InvokeMethodDelegate(InvokeMethodAsyncWrapper);
            // The actionID is passed both as the wrapper argument and as the async state, so the
            // call and its lookup key always match.
            IAsyncResult asyncResult = pendingOperation.BeginInvoke(method, parameters, actionID,
                                                                    null, actionID);
            // Registration happens after BeginInvoke, so a very fast operation can already be
            // complete when first polled; the result stays stored until CheckCompletion removes
            // it.
            AsyncResultCollection.Add(actionID, pendingOperation, asyncResult);

            // The leading colon is the separator CheckCompletion splits on, e.g. ":" followed by
            // the 36-character Guid.
            return ":" + actionID.ToString();
        }

        private object InvokeMethodAsyncWrapper(string method, object[] parameters, Guid actionID)
        {
            IMinonexProvEngineService peInvoker = new MinonexProvEngineService();
            return(CallPE(peInvoker, actionID, method, parameters));
        }

        /// <summary>
        /// Check if the queued object has finished execution and throw
        /// if there is an exception encountered in the asynch execution
        /// </summary>
        /// <param name="asyncID">The ID for checking</param>
        /// <param name="result">The result is stored here when the method is done.</param>
        /// <returns>
        /// False if the task has not completed execution, true if it has completed.
        /// </returns>
        public bool CheckCompletion(string asyncID, ref object result)
        {
            // The ID must be in the form returned by InvokeMethodAsync, a colon then the Guid;
            // with no colon bothParts[1] is out of range, and a bad Guid makes the constructor
            // throw.
            string[] bothParts = asyncID.Split(new char[] {':'}, 2);
            string fargin = bothParts[1];
            Guid actionID = new Guid(fargin);

            IAsyncResult asyncOperation = AsyncResultCollection.Get(actionID);
            if (asyncOperation == null) {
                throw new Exception("Internal Error: The requested async action doesn't exist");
            }

            if (!asyncOperation.IsCompleted) {
                return(false);
            }

            // Get the return values
            InvokeMethodDelegate pendingOperation = AsyncResultCollection.Remove(actionID);
            // EndInvoke rethrows any exception raised by CallPE on the worker thread, so engine
            // failures, including SDPException, surface here on the polling caller.
            result = pendingOperation.EndInvoke(asyncOperation);

            return(true);
        }

        public bool CheckCompletion(string queueID)
        {
            // Polls and discards the result; a completed operation is still removed, so its value
            // is lost.
            object result = null;
            return(CheckCompletion(queueID, ref result));
        }
        public void Logout()
        {
        }

        private string childName = null;
        public void SetLoginInfo(string user,
                                 string password,
                                 string childName,
                                 bool verify)
        {
            m_LoginInfo                     = new LoginInfo();
            m_LoginInfo.user                = user;
            m_LoginInfo.password            = password;
            m_LoginInfo.role                = LoginRole.NoRole; // no role at this time
            this.childName = childName;

            if (verify) {
                if (user == null || user.Length == 0) {
                    // we don't have a valid user name
                    throw new BadUserPasswordException();
                }
                // Verification replaces the NoRole placeholder with the role, security role and
                // OUID returned by the engine.
                LoginInfo role = VerifyLogin();
                m_LoginInfo.role                = role.role;
                m_LoginInfo.secrole             = role.secrole;
                m_LoginInfo.OUID                = role.OUID;
            }
        }
        public void SetLoginInfo(string user,
                                 string password,
                                 LoginRole ignored)
        {
            // This overload always verifies and never sets a child name; the given role is not
            // used.
            SetLoginInfo(user, password, null, true);
        }

        public void SetLoginPass(string password)
        {
            // Requires a prior SetLoginInfo; role data from verification is kept.
            m_LoginInfo.password = password;
        }
    }
    #endregion

    #region Local Classes
    // Manage the async calls and the threading model to better handle
    // the environment.
    class AsyncResultCollection
    {
        public static void Add(Guid actionID, InvokeMethodDelegate invoke,
                               IAsyncResult asyncResult)
        {
            // One lock on _runningMethods guards both tables so they are always updated together.
            lock(_runningMethods) {
                _runningMethods[actionID]   = invoke;
                _runningActionIDs[actionID] = asyncResult;
            }
        }

        public static IAsyncResult Get(Guid actionID)
        {
            lock(_runningMethods) {
                return((IAsyncResult)_runningActionIDs[actionID]);
            }
        }

        public static InvokeMethodDelegate Remove(Guid actionID)
        {
            lock(_runningMethods) {
                InvokeMethodDelegate invoke = (InvokeMethodDelegate)_runningMethods[actionID];

                _runningActionIDs.Remove(actionID);
                _runningMethods.Remove(actionID);

                return(invoke);
            }
        }

        /// <summary>
        /// Reports whether the ID is still registered; a finished but unchecked operation still
        /// counts as running.
        /// </summary>
        public static bool IsRunning(Guid actionID)
        {
            lock(_runningMethods) {
                return(_runningMethods.Contains(actionID));
            }
        }

        private static Hashtable _runningActionIDs = new Hashtable();
        private static Hashtable _runningMethods   = new Hashtable();
    }

    internal delegate object InvokeMethodDelegate(string method, object[] parameters,
                                                  Guid actionID);

    #endregion
}
