/*
 * Declares the handler signature for events that carry ProjectEventArgs.
 */
namespace ZenriVio.Framework
{
    public delegate void ProjectEventHandler(object sender, ProjectEventArgs args);
}
