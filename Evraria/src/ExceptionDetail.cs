/*
 * Describes an exception for a log or a message box: type, message and stack trace of it and of each
 * inner exception. It is in the global namespace because the update library and the support tool
 * call it from files that import different namespaces.
 */
using System;
using System.Text;

public static class ExceptionDetail
{
    public static string GetInfo(Exception ex)
    {
        StringBuilder sb = new StringBuilder();
        for (Exception e = ex; e != null; e = e.InnerException)
        {
            if (e != ex) sb.AppendLine("--- Inner exception ---");
            sb.AppendLine(e.GetType().FullName + ": " + e.Message);
            if (e.StackTrace != null) sb.AppendLine(e.StackTrace);
        }
        return sb.ToString();
    }
}
