/*
 * Builds, once in the static constructor, a public catalog of controllable devices keyed by name,
 * plus a separate help-text table keyed by device and command. Each entry is an
 * INTERNAL_DEVICE_INFO or an EXTERNAL_DEVICE_INFO. Both pass their semicolon-separated command
 * string to SetCommandList, which fills a two-way name/code lookup. External entries also record
 * Ethernet or serial transport, a list of named ports and, for some, a termination string. Both
 * dictionaries are public static fields, so other code can add or replace entries after
 * initialization.
 */
using System;
using System.Collections.Generic;

namespace JniorSupportTool
{
	public class Devices
	{
		/// <summary>
		/// Pairs a display label such as "Series 2" with a port number. The constructors below use
		/// the label "Default" whenever only one number, or none, is given.
		/// </summary>
		public class PORT_INFO
		{
			public string portDefinition;
			public int	portNumber;
			
			public PORT_INFO(string portDef, int portNum)
			{
				portDefinition = portDef;
				portNumber = portNum;
			}
		}
		
		/// <summary>
		/// Fields shared by every catalog entry. CommandList keeps the raw string as given,
		/// including pieces without "=" that never reach SubtitutionsHash.
		/// </summary>
		public class DEVICE_INFO
		{
			public string TypeName;
			public string CommandList;
			/// <summary>
			/// Holds both directions of each "name=code" pair in one dictionary with the default
			/// case-sensitive comparer, so for example "On" to "ON" and "ON" to "On" are two
			/// distinct keys.
			/// </summary>
			public Dictionary<string, string> SubtitutionsHash = new Dictionary<string, string>();
			/// <summary>
			/// Assigned only by the four-argument string constructor of EXTERNAL_DEVICE_INFO and
			/// the three-argument one that chains to it. Every other entry leaves it null.
			/// </summary>
			public string TerminationString;
			
			/// <summary>
			/// Splits on ';'. For each piece containing '=', the text before the first '=', trimmed
			/// of spaces and '%' characters, becomes the name, and everything after it, untrimmed,
			/// becomes the code. Example: "Close Pulse %=CP" gives the name "Close Pulse" and the
			/// code "CP". Pieces without '=', such as "Send %", add nothing. A null argument throws
			/// at Split.
			/// </summary>
			protected void SetCommandList(string commands)
			{
				string[] commandDef = commands.Split(';');
				
				foreach(string def in commandDef)
				{
					string cmd		= def;
					string subValue = null;
					int equalPos 	= def.IndexOf("=");
					
					if(equalPos != -1)
					{
						cmd = def.Substring(0, equalPos).Trim(new char[]{' ', '%'});
						subValue = def.Substring(equalPos + 1);
						SubtitutionsHash.Add(cmd, subValue);
						// The reverse entry maps a code back to its name. Because names and codes
						// share one key space, a code or name equal to any key already added makes
						// Dictionary.Add throw ArgumentException.
						SubtitutionsHash.Add(subValue, cmd);
					}
				}
			}
		}
		
		public class INTERNAL_DEVICE_INFO : DEVICE_INFO
		{
			public INTERNAL_DEVICE_INFO(string _typeName, string _commands)
			{
				TypeName = _typeName;
				CommandList = _commands;
				SetCommandList(_commands);
			}
		}

		public enum COMM_TYPE
		{
			ETHERNET=0,
			SERIAL
		}
		
		public class EXTERNAL_DEVICE_INFO : DEVICE_INFO
		{
			/// <summary>
			/// Both flags come from comparisons with the same COMM_TYPE argument, so for the two
			/// defined values exactly one of them is true.
			/// </summary>
			public bool IsEthernet;
			public bool IsSerial;
			public PORT_INFO[] EthernetPorts;
			
			/// <summary>
			/// Delegates with an empty termination string. The constructor it reaches sets the port
			/// list to a single "Default" port 0, which serial entries such as "RAW SERIAL" also
			/// receive.
			/// </summary>
			public EXTERNAL_DEVICE_INFO(string _typeName, COMM_TYPE _commType, string _commands) : this(_typeName, _commType, _commands, "")
			{
			}
		
			public EXTERNAL_DEVICE_INFO(string _typeName, COMM_TYPE _commType, string _commands, string terminationString)
			{
				TypeName = _typeName;
				IsEthernet = _commType == COMM_TYPE.ETHERNET;
				IsSerial = _commType == COMM_TYPE.SERIAL;
				EthernetPorts = new PORT_INFO[]{new PORT_INFO("Default", 0)};
				CommandList = _commands;
				SetCommandList(_commands);
				TerminationString = terminationString;
			}
			
			/// <summary>
			/// Wraps one port number in a one-element array labelled "Default" and delegates to the
			/// array overload. That overload never assigns TerminationString, so it stays null.
			/// </summary>
			public EXTERNAL_DEVICE_INFO(string _typeName, COMM_TYPE _commType, int _ethPort, string _commands) : this(_typeName, _commType, new PORT_INFO[] { new PORT_INFO("Default", _ethPort)}, _commands)
			{
			}
			
			/// <summary>
			/// Stores the caller's array reference directly in EthernetPorts.
			/// </summary>
			public EXTERNAL_DEVICE_INFO(string _typeName, COMM_TYPE _commType, PORT_INFO[] _ethPorts, string _commands)
			{
				TypeName = _typeName;
				IsEthernet = _commType == COMM_TYPE.ETHERNET;
				IsSerial = _commType == COMM_TYPE.SERIAL;
				EthernetPorts = _ethPorts;
				CommandList = _commands;
				SetCommandList(_commands);
			}
		}
	
		//This is where all the device info lives...
		public static Dictionary<string,DEVICE_INFO> KnownDevices = new Dictionary<string, DEVICE_INFO>();
		/// <summary>
		/// Keys have the form "device:command", where command is the name without its trailing "
		/// %". For example, "ROUT 3:Close Pulse" matches the entry "Close Pulse %=CP".
		/// </summary>
		public static Dictionary<string,string>      DeviceHelp   = new Dictionary<string, string>();

		/// <summary>
		/// Runs once before Devices is first used. Every Add uses a literal or counter-built key,
		/// so any duplicate key throws here, and later access to the type then fails with
		/// TypeInitializationException.
		/// </summary>
		static Devices()
		{
			// Uses "*" in place of a device name; no KnownDevices entry is named "*".
			DeviceHelp.Add("*:Send", "Enter the exact message that will be sent to the device in ascii or hex");
			
			// Produces "DIN 1" to "DIN 12". Each gets the single pair "Soft Pulse"/"SP", since the
			// trim removes " %" from "Soft Pulse %".
			for(int i = 1; i <= 12; ++i)
			{
				KnownDevices.Add("DIN " + i, new INTERNAL_DEVICE_INFO("DIN " + i, "Soft Pulse %=SP"));
				DeviceHelp.Add("DIN " + i + ":Soft Pulse", "Enter the number of seconds to pulse the input");
				
			}
			
			for(int i = 1; i <= 16; ++i)
			{
				// Sixteen relay outputs. Each lookup gets Open/O, Close/C, Toggle/T and Close
				// Pulse/CP in both directions, which is eight keys.
				KnownDevices.Add("ROUT " + i, new INTERNAL_DEVICE_INFO("ROUT " + i, "Open=O;Close=C;Toggle=T;Close Pulse %=CP"));
				DeviceHelp.Add("ROUT " + i + ":Close Pulse", "Enter the number of seconds to pulse the output");
			}
			
			for(int i = 1; i <= 12; ++i)
			{
				// Here a name and its code differ only by case ("On" and "ON", "Off" and "OFF"),
				// which the case-sensitive dictionary accepts as separate keys.
				KnownDevices.Add("FPLED " + i, new INTERNAL_DEVICE_INFO("FPLED " + i, "On=ON;Off=OFF;Flash Slow %=FS;Flash Medium %=FM;Flash Fast %=FF"));
				DeviceHelp.Add("FPLED " + i + ":Flash Slow", "Enter the number ");
				DeviceHelp.Add("FPLED " + i + ":Flash Medium", "Enter the number ");
				DeviceHelp.Add("FPLED " + i + ":Flash Fast", "Enter the number ");
			}
			
			// "FPLED ALL" sits outside the loop and repeats the same command set under its own
			// key.
			KnownDevices.Add("FPLED ALL", new INTERNAL_DEVICE_INFO("FPLED ALL", "On=ON;Off=OFF;Flash Slow %=FS;Flash Medium %=FM;Flash Fast %=FF"));
			DeviceHelp.Add("FPLED ALL:Flash Slow", "Enter the number ");
			DeviceHelp.Add("FPLED ALL:Flash Medium", "Enter the number ");
			DeviceHelp.Add("FPLED ALL:Flash Fast", "Enter the number ");
			
			// Only the trailing " %" is trimmed and inner spaces stay, so "Soft Alarm %" becomes
			// "Soft Alarm". "Silence Alarm" has no '%' and is added unchanged.
			KnownDevices.Add("FPSOUND", new INTERNAL_DEVICE_INFO("FPSOUND", "Play Sound %=PLY;Soft Alarm %=SOFT_ALRM;Medium Alarm %=MED_ALRM;Loud Alarm %=LOUD_ALRM;Custom Alarm %=CUST_ALRM;Silence Alarm=SILENCE_ALRM"));
			DeviceHelp.Add("FPSOUND:Play Sound", "Enter the number ");
			DeviceHelp.Add("FPSOUND:Soft Alarm", "Enter the number ");
			DeviceHelp.Add("FPSOUND:Medium Alarm", "Enter the number ");
			DeviceHelp.Add("FPSOUND:Loud Alarm", "Enter the number ");
			DeviceHelp.Add("FPSOUND:Custom Alarm", "Enter the number ");
				
			// No piece of this list contains '=', so SubtitutionsHash stays empty for this device
			// and only CommandList carries the commands.
			KnownDevices.Add("CINEMA_MANAGER", new INTERNAL_DEVICE_INFO("CINEMA_MANAGER", "Send %;Start Intermission %;Stop Intermission;Extend Intermission %;Shorten Intermission %"));
			DeviceHelp.Add("CINEMA_MANAGER:Start Intermission", "Enter duration of the intermission in mm:ss and the name of the macro to execute when the intermission completes.  The values should be " +
																"separated by a semicolon");

			
			DeviceHelp.Add("CINEMA_MANAGER:Extend Intermission", "Enter duration that the intermission should be extended in mm:ss");
			DeviceHelp.Add("CINEMA_MANAGER:Shorten Intermission", "Enter duration that the intermission should be shortened in mm:ss");
				
				
			KnownDevices.Add("CINEMA_SERVER_CLIENT", new INTERNAL_DEVICE_INFO("CINEMA_SERVER_CLIENT", "Send %"));
			KnownDevices.Add("PRESHOW_CLIENT", new INTERNAL_DEVICE_INFO("PRESHOW_CLIENT", "Send %"));
			
			// The three labelled ports become EthernetPorts in the order given.
			KnownDevices.Add("BARCO", new EXTERNAL_DEVICE_INFO("BARCO", COMM_TYPE.ETHERNET, new PORT_INFO[]{new PORT_INFO("Series 1", 43680),
                                                                                                             new PORT_INFO("Series 2", 43728),
                                                                                                             new PORT_INFO("Series 4", 43731)}, "Lamp On;Lamp Off;Open Dowser;Close Dowser;Send Macro %;Send %"));
			DeviceHelp.Add("BARCO:Send Macro", "Enter the name of the macro that will be executed on the projector");
			
			// The int overload gives one port labelled "Default" with number 5000, and
			// TerminationString stays null.
			KnownDevices.Add("CHRISTIE", new EXTERNAL_DEVICE_INFO("CHRISTIE", COMM_TYPE.ETHERNET, 5000, "Lamp On;Lamp Off;Open Dowser;Close Dowser;Send %"));
			
            // NEC's "Series 2" port uses the same number, 43728, as the single "Default" port of
            // the separate "NEC SERIES 2" entry below.
            KnownDevices.Add("NEC", new EXTERNAL_DEVICE_INFO("NEC", COMM_TYPE.ETHERNET, new PORT_INFO[]{ new PORT_INFO("Series 1", 7142), 
				                                                                                         new PORT_INFO("Series 2", 43728)}, 
				                                                                                                             "Power On;Power Off;Open Dowser;Close Dowser;Lamp On;Lamp Off;Input Switch %;Send %"));
			DeviceHelp.Add("NEC:Input Switch", "The number of the input that will be chosen");
			
            KnownDevices.Add("NEC SERIES 2", new EXTERNAL_DEVICE_INFO("NEC SERIES 2", COMM_TYPE.ETHERNET, 43728, "Power On;Power Off;Open Dowser;Close Dowser;Lamp On;Lamp Off;Input Switch %;Send %"));
			DeviceHelp.Add("NEC SERIES 2:Input Switch", "The number of the input that will be chosen");

            KnownDevices.Add("USL JSD100 ETHERNET", new EXTERNAL_DEVICE_INFO("USL JSD100 ETHERNET", COMM_TYPE.ETHERNET, 10001, "Set Fader %;Adjust Fader %;Set Input %;Set Mute %;Send %"));
			DeviceHelp.Add("USL JSD100 ETHERNET:Set Fader", "Sets or reads the current fader level. The parameter is the fader level times 100");
			DeviceHelp.Add("USL JSD100 ETHERNET:Adjust Fader", "Makes a relative adjustment to the current fader level. The parameter is the relative adjustment times 100");
			DeviceHelp.Add("USL JSD100 ETHERNET:Set Input", "Selects an input that relates to a button on the front of the unit");
			DeviceHelp.Add("USL JSD100 ETHERNET:Set Mute", "0 to unmute, 1 to mute");
			
			KnownDevices.Add("DOLBY CP650 ETHERNET", new EXTERNAL_DEVICE_INFO("DOLBY CP650 ETHERNET", COMM_TYPE.ETHERNET, 61412, "Fader Level %;Fader Setting %;Format Button %;Set Mute %;Send %"));
			DeviceHelp.Add("DOLBY CP650 ETHERNET:Fader Level", "Enter the fader level 0 - 100 represents 0.0 to 10.0");
			DeviceHelp.Add("DOLBY CP650 ETHERNET:Fader Setting", "local | auditorium");
			DeviceHelp.Add("DOLBY CP650 ETHERNET:Format Button", "Indicates which button on the CP650 front panel should be applied");
			DeviceHelp.Add("DOLBY CP650 ETHERNET:Set Mute", "1 to mute and 0 to unmute");
			
			KnownDevices.Add("DOLBY CP750 ETHERNET", new EXTERNAL_DEVICE_INFO("DOLBY CP750 ETHERNET", COMM_TYPE.ETHERNET, 61408, "Fader Level %;Input Mode %;Set Mute %;Send %"));
			DeviceHelp.Add("DOLBY CP750 ETHERNET:Fader Level", "Enter the fader level 0 - 100 represents 0.0 to 10.0");
			DeviceHelp.Add("DOLBY CP750 ETHERNET:Input Mode", "analog | dig_1 | dig_2 | dig_3 | dig_4 | last | mic | non_sync");
			DeviceHelp.Add("DOLBY CP750 ETHERNET:Set Mute", "Enter a 0 or a 1");
			
            #region Dolby CP850 Device
            // Only this entry passes an explicit termination string, "\r\n". Each "name=code" pair
            // lands in SubtitutionsHash with the code kept verbatim, braces included. For example,
            // "Fader Level" maps to "sys.fader {0:Fader Level 0 - 10}" and that whole text maps
            // back to "Fader Level".
            KnownDevices.Add("DOLBY CP850", new EXTERNAL_DEVICE_INFO("DOLBY CP850", COMM_TYPE.SERIAL,
                                                                                "Fader Level=sys.fader {0:Fader Level 0 - 10};"
                                                                                + "Preset=sys.macro_preset {0:Input 1 - 8};"
                                                                                + "Macro Name=sys.macro_name{0:Macro Name};"
                                                                                + "Mute On=sys.mute 1;"
                                                                                + "Mute Off=sys.mute 0;"
                                                                                + "Send %",
           "\r\n"));
			
			// Uses the same command string as the serial entry but through the int-port overload,
			// so its TerminationString is null rather than "\r\n".
			KnownDevices.Add("DOLBY CP850 ETHERNET", new EXTERNAL_DEVICE_INFO("DOLBY CP850 ETHERNET", COMM_TYPE.ETHERNET, 61408,
                                                                                "Fader Level=sys.fader {0:Fader Level 0 - 10};"
                                                                                + "Preset=sys.macro_preset {0:Input 1 - 8};"
                                                                                + "Macro Name=sys.macro_name{0:Macro Name};"
                                                                                + "Mute On=sys.mute 1;"
                                                                                + "Mute Off=sys.mute 0;"
																				+ "Send %"));
            #endregion
			
			KnownDevices.Add("DOLBY 3D DFC100 ETHERNET", new EXTERNAL_DEVICE_INFO("DOLBY 3D DFC100 ETHERNET", COMM_TYPE.ETHERNET, 61412, "Enable;Disable;Send %"));
			
			KnownDevices.Add("QSC DCP300 ETHERNET", new EXTERNAL_DEVICE_INFO("QSC DCP300 ETHERNET", COMM_TYPE.ETHERNET, 4446, "Active Audio Preset %;Active Control Preset %;Master Gain %;Master Mute %;Master Amp Power On %;Master Amp Power Standby %;Send %"));
			DeviceHelp.Add("QSC DCP300 ETHERNET:Active Audio Preset", "0 to 15");
			DeviceHelp.Add("QSC DCP300 ETHERNET:Active Control Preset", "16 to 31");
			DeviceHelp.Add("QSC DCP300 ETHERNET:Master Gain", "-90 to 10");
			DeviceHelp.Add("QSC DCP300 ETHERNET:Master Mute", "false or true");
			DeviceHelp.Add("QSC DCP300 ETHERNET:Master Amp Power On", "false or true");
			DeviceHelp.Add("QSC DCP300 ETHERNET:Master Amp Power Standby", "false or true");
			
			// Both raw network entries use the three-argument overload, which gives the port list
			// {"Default", 0} and an empty termination string.
			KnownDevices.Add("RAW ETHERNET", new EXTERNAL_DEVICE_INFO("RAW ETHERNET", COMM_TYPE.ETHERNET, "Send %"));	
			
			KnownDevices.Add("RAW UDP", new EXTERNAL_DEVICE_INFO("RAW UDP", COMM_TYPE.ETHERNET, "Send %"));
			
			// Serial entries still go through the constructor that assigns the one-element
			// "Default" port 0 array. Only IsSerial distinguishes them from Ethernet entries.
			KnownDevices.Add("NEC VT700 SERIAL", new EXTERNAL_DEVICE_INFO("NEC VT700 SERIAL", COMM_TYPE.SERIAL, "Power On;Power Off;Picture Mute On;Picture Mute Off;Send %"));
			
			KnownDevices.Add("DOLBY CP650 SERIAL", new EXTERNAL_DEVICE_INFO("DOLBY CP650 SERIAL", COMM_TYPE.SERIAL, "Fader Level %;Fader Setting %;Format Button %;Set Mute %;Send %"));
			DeviceHelp.Add("DOLBY CP650 SERIAL:Fader Level", "Enter the fader level 0 - 100 represents 0.0 to 10.0");
			DeviceHelp.Add("DOLBY CP650 SERIAL:Fader Setting", "local or auditorium");
			DeviceHelp.Add("DOLBY CP650 SERIAL:Format Button", "Indicates which button on the CP650 front panel should be applied");
			DeviceHelp.Add("DOLBY CP650 SERIAL:Set Mute", "Indicating the desired mute setting: 1 to mute and 0 to unmute");
			
			KnownDevices.Add("DOLBY CP750 SERIAL", new EXTERNAL_DEVICE_INFO("DOLBY CP750 SERIAL", COMM_TYPE.SERIAL, "Fader Level %;Input Mode %;Set Mute %;Send %"));
			DeviceHelp.Add("DOLBY CP750 SERIAL:Fader Level", "Enter the fader level 0 - 100 represents 0.0 to 10.0");
			DeviceHelp.Add("DOLBY CP750 SERIAL:Input Mode", "analog | dig_1 | dig_2 | dig_3 | dig_4 | last | mic | non_sync");
			DeviceHelp.Add("DOLBY CP750 SERIAL:Set Mute", "Enter a 0 or a 1");
			
			KnownDevices.Add("DOLBY 3D DFC100 SERIAL", new EXTERNAL_DEVICE_INFO("DOLBY 3D DFC100 SERIAL", COMM_TYPE.SERIAL, "Enable;Disable;Send %"));
			KnownDevices.Add("RAW SERIAL", new EXTERNAL_DEVICE_INFO("RAW SERIAL", COMM_TYPE.SERIAL, "Send %"));
			
			// An internal entry, so it has no transport flags or port list, only the single "Send
			// %" command.
			KnownDevices.Add("WAKE ON LAN", new INTERNAL_DEVICE_INFO("WAKE ON LAN", "Send %"));
			DeviceHelp.Add("WAKE ON LAN:Send", "Enter the MAC Address of the target device");
			
			// Neither command contains '=', so the lookup stays empty. The help keys drop the "
			// %", giving "HTTP Request:GET" and "HTTP Request:POST", and lookups must match the
			// mixed case exactly.
			KnownDevices.Add("HTTP Request", new EXTERNAL_DEVICE_INFO("HTTP Request", COMM_TYPE.ETHERNET, "GET %;POST %"));
			DeviceHelp.Add("HTTP Request:GET", "Resource portion of the URL");
			DeviceHelp.Add("HTTP Request:POST", "Resource portion of the URL -data Data portion");
		}
	}
}
