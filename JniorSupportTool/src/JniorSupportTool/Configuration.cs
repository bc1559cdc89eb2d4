/*
 * Stores one per-user preference, whether PuTTY is the default, as a string value under a
 * current-user registry key. The getter creates the key if it is missing and parses the stored
 * text with bool.TryParse. It returns false when the value is absent, holds unparseable text, or
 * an exception is logged.
 */
using System;
using Microsoft.Win32;

namespace JniorSupportTool
{
  public class Configuration
  {
    public static bool GetUsePuttyAsDefault()
    {
      bool usePutty = false;
      try
      {
	object value = null;
	RegistryKey jniorSubKey = Registry.CurrentUser.OpenSubKey(@"Software\EVRARIA\JniorSupportTool", true) ??
		         Registry.CurrentUser.CreateSubKey(@"Software\EVRARIA\JniorSupportTool");

	if(jniorSubKey != null)
	{
	  value = jniorSubKey.GetValue("UsePuttyAsDefault");
	  if(value != null)
	    bool.TryParse(value.ToString(), out usePutty);   
	}
      }
      catch(Exception e)
      {
	Evraria.AppLog.Error("error getting UsePuttyAsDefault from registry", e);
      }
      return usePutty; 
    }
    
    /// <summary>
    /// Writes "True" or "False" through bool.ToString, which the getter's TryParse reads back.
    /// Unlike the getter, this method lets registry exceptions propagate to the caller.
    /// </summary>
    internal static void SetUsePuttyAsDefault(bool @checked)
    {
      RegistryKey jniorSubKey = Registry.CurrentUser.OpenSubKey(@"Software\EVRARIA\JniorSupportTool", true);
      if(jniorSubKey == null)
	jniorSubKey = Registry.CurrentUser.CreateSubKey(@"Software\EVRARIA\JniorSupportTool");
      if(jniorSubKey != null)
	jniorSubKey.SetValue("UsePuttyAsDefault", @checked.ToString());
    }

  }
}
