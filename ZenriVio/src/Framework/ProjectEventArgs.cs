using System;

namespace ZenriVio.Framework
{
	/// <summary>
	/// The arguments of a ProjectEventHandler.
	/// </summary>
	public class ProjectEventArgs : EventArgs
	{
	}
}
