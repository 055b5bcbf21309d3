using System;
using System.Runtime.Serialization;

namespace Agilent.Velmevio.AppFW.Remote.Exceptions
{
    /// <summary>
    /// Base of the exceptions the remote interface throws to its clients. Serializable, so that
    /// the exception crosses the remoting boundary with its type and message.
    /// </summary>
    [Serializable]
    public class RemoteException : Exception
    {
        public RemoteException()
        {
        }

        public RemoteException(string message) : base(message)
        {
        }

        protected RemoteException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The test or run was cancelled.
    /// </summary>
    [Serializable]
    public class TestCancelledException : RemoteException
    {
        public TestCancelledException()
        {
        }

        public TestCancelledException(string message) : base(message)
        {
        }

        protected TestCancelledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A configuration variable or value was refused.
    /// </summary>
    [Serializable]
    public class InvalidConfigActionException : RemoteException
    {
        public InvalidConfigActionException(string message) : base(message)
        {
        }

        protected InvalidConfigActionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The application is not in a state that allows the command.
    /// </summary>
    [Serializable]
    public class InvalidConfigurationException : RemoteException
    {
        public InvalidConfigurationException(string message) : base(message)
        {
        }

        protected InvalidConfigurationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// An ARSL command line could not be parsed or executed.
    /// </summary>
    [Serializable]
    public class ArslCommandException : RemoteException
    {
        public ArslCommandException(string message) : base(message)
        {
        }

        protected ArslCommandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A test plan command was refused.
    /// </summary>
    [Serializable]
    public class InvalidTestPlanActionException : RemoteException
    {
        public InvalidTestPlanActionException(string message) : base(message)
        {
        }

        protected InvalidTestPlanActionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A limit set could not be activated.
    /// </summary>
    [Serializable]
    public class InvalidLimitSetActionException : RemoteException
    {
        public InvalidLimitSetActionException(string message) : base(message)
        {
        }

        protected InvalidLimitSetActionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// A requested test is not available.
    /// </summary>
    [Serializable]
    public class TestNotAvailableException : RemoteException
    {
        public TestNotAvailableException(string message) : base(message)
        {
        }

        protected TestNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// The local user has disabled the remote interface.
    /// </summary>
    [Serializable]
    public class RemoteInterfaceDisabledException : RemoteException
    {
        public RemoteInterfaceDisabledException(string message) : base(message)
        {
        }

        protected RemoteInterfaceDisabledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

}
