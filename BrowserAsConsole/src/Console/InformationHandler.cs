/*
 * Defines the handler signature: a sender object plus InformationArgs, returning nothing.
 */
namespace Console
{
    public delegate void InformationHandler(object sender, InformationArgs e);
}
