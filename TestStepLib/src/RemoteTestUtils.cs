using System;
using Agilent.Velmevio.AppFW.Remote;
using Agilent.Velmevio.AppFW.Remote.Exceptions;


namespace TestStepLib
{
    public class RemoteTestUtils
    {
        // Default action is to return DefaultResult so remote apps don't need to set this unless 
        // they tell the user to take special action for existing results
        public static ExistingResultsAction ExistingResultsAction
        {
            get { return RemoteTestUtils.sExistingResultsAction; }
            set { RemoteTestUtils.sExistingResultsAction = value; }
        }
        private static ExistingResultsAction sExistingResultsAction = ExistingResultsAction.DefaultResult; 

        public static CustomPromptAction RemoteUserConnectionPromptAction
        {
            get 
            {
                // Return Suppress if remote suppress is set
                if (AgtAppUtilClass.UserMsg.RemoteSuppressAllMessages)
                    return CustomPromptAction.Suppress;
                else
                    return RemoteTestUtils.sRemoteUserConnectionPromptAction; 
            }
            set { RemoteTestUtils.sRemoteUserConnectionPromptAction = value; }
        }                  
        private static CustomPromptAction sRemoteUserConnectionPromptAction = CustomPromptAction.Abort;

        public static CustomPromptAction RemoteUserSignalCheckFailAction
        {
            get 
            {
                // Return Suppress if remote suppress is set
                if (AgtAppUtilClass.UserMsg.RemoteSuppressAllMessages)
                    return CustomPromptAction.Suppress;
                else
                    return RemoteTestUtils.sRemoteUserSignalCheckFailAction; 
            }
            set { RemoteTestUtils.sRemoteUserSignalCheckFailAction = value; }
        }
        private static CustomPromptAction sRemoteUserSignalCheckFailAction = CustomPromptAction.Abort;       

        public static System.Exception HandleRemoteException(System.Exception e)
        {
            Exception inner = e;

            // When not remote, null is returned, meaning the caller should handle the exception
            // locally.
            if (AgtAppUtilClass.RemoteAppUtils.IsRemote)
            {
                // Throw the inner most exception
                while (inner.InnerException != null)
                    inner = inner.InnerException;
                RemoteException re = inner as RemoteException;
                if (re == null)
                {
                    // The cancel check uses both the outer exception and the innermost one, so
                    // wrapped cancels such as UserCancelledTestWrapperException map to
                    // TestCancelledException.
                    if (typeof(Test.UserCancelledTestException).IsAssignableFrom(e.GetType()) ||
                        typeof(Test.UserCancelledTestException).IsAssignableFrom(inner.GetType()))
                    {
                        inner = new TestCancelledException(e.Message);
                    }
                    else
                    {
                        inner = new RemoteException(e.Message);
                    }
                }
            }
            else
            {
                // Not remote so return null
                inner = null;
            }

            // Return correct exception
            return inner;
        }




    }
}
