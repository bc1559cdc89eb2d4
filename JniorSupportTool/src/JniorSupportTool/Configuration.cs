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
	object obj = null;
	RegistryKey jniorSubKey = Registry.CurrentUser.OpenSubKey(@"Software\EVRARIA\JniorSupportTool", true) ??
		         Registry.CurrentUser.CreateSubKey(@"Software\EVRARIA\JniorSupportTool");

	if(jniorSubKey != null)
	{
	  obj = jniorSubKey.GetValue("UsePuttyAsDefault");
	  if(obj != null)
	    bool.TryParse(obj.ToString(), out usePutty);   
	}
      }
      catch(Exception e)
      {
	Evraria.AppLog.Error("error getting UsePuttyAsDefault from registry", e);
      }
      return usePutty; 
    }
    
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
