using System;
using System.EnterpriseServices;
using System.Security.Principal;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Minonex;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.Security;
using Minonex.ProvEngine;

namespace Minonex.ProvEngine.WWP
{
	/// JustInTimeActivation causes the Activate function to get called then the DeActivate function
	/// gets called after each call to a method of this class, so there is not a single long
	/// living object.
	[JustInTimeActivation]  
	[SecurityRole("Everyone")]
    public class MinonexProvEngineService : ServicedComponent, IMinonexProvEngineService, IProcessInitializer
	{
		/// <summary>
		/// Shared by all instances and incremented without locking, so concurrent activations may
		/// reuse or skip call numbers in the timer labels.
		/// </summary>
		static int			_callid = 1;
		HiResTimer			_timer;

		protected override void Activate()
		{
			base.Activate();
			_timer = new HiResTimer("Backend call "+(_callid++));
			_timer.Print("Activating ProvEngineService object");
		}

		// Generic invoke function that allows method name string and
		// parameter list of objects to be passed to backend.
		public object Invoke(string username, string password, string child, Guid actionID, string method, params object[] parameters)
		{
			// Answered before logon, so the liveness check needs no valid credentials and never
			// reaches the backend.
			if ( method == "CheckIfAlive" )
			{
				return "Alive";
			}
			
			using( new BeginEndReport(_timer, "MinonexProvEngineService::Invoke {0}", method) )
			{
				Logon	userSession=null;

				try
				{
					try
					{
						userSession = new Logon( username, password );
					} 
					catch( Exception ex ) 
					{
						throw new SDPWrapperException( ex, 
							ex.Message, "");
					}

					using( MinonexProvengine provengine = new MinonexProvengine(userSession, child) )
					{
						return provengine.InvokePEMethod(method, parameters, actionID);
					}
				}
				catch(Exception ex)
				{
					// Exceptions with an inner cause are flattened to a plain exception carrying
					// only the inner message, which drops the SDP detail and type.
					if(ex.InnerException != null)
					{
						ex = ex.InnerException;
						throw new Exception(ex.Message);
					}
                    else
                    {
                        // These exceptions are wrapped in an SDP exception and unwrapped
                        // on the GUI side.

                        SDPException sdpException = ex as SDPException;
                        if (null == sdpException)
                        {
                            sdpException = new Minonex.WVH.InternalErrorException("Unhandled  Exception when processing request", ex);
                        }

                        // The detail XML is only built on serialization, so an empty detail has to
                        // be populated before its first child is read.
                        if (null == sdpException.Detail.FirstChild)
                        {
                            sdpException.PreSerialize();
                        }

                        // Only the detail's inner XML survives as the message text; the user
                        // interface parses it back into error details.
                        throw new Exception(sdpException.Detail.FirstChild.InnerXml);
                    }
				}
				finally
				{
					if ( userSession != null )
					{
						userSession.Dispose();
						userSession = null;
					}
					// Set in finally so the object deactivates after every call, including
					// failures and early returns.
					ContextUtil.DeactivateOnReturn = true;
				}
			}
		}

		protected override void Deactivate()
		{
			_timer.Print("Deactivating ProvEngineService object");
			// Activate creates a new timer for each call, so this one must be released here.
			_timer.Dispose();
			_timer = null;
			base.Deactivate();
		}

		public void Shutdown()
		{
			LocalLog.Log( "MinonexProvEngine service stopped" );
		}

		public void Startup(Object punkProcessControl)
		{
			// Runs once when the hosting process starts, before any call is served.
			ThreadStorage.SetData(Constants.PESERVICEACCOUNT, WindowsIdentity.GetCurrent());
			MinonexProvengine.EnsureInitEnvironment();
			LocalLog.Log( "MinonexProvEngine service started" );
		}
	} // end class

} // end namespace
