/*
 * Holds one device entry for the tree: a node whose name rejects spaces, plus string settings for
 * driver type, IP address, port and serial link. Every setter stores the new value and then calls
 * NotifyModel, so each change is signalled after the field holds it. The IP address and port
 * setters check their input and throw before storing, which leaves the old value in place.
 * Switching Type from one non-null driver to another resets all seven connection settings to null.
 */
namespace JniorSupportTool
{
    using System;
    using Aga.Controls.Tree;
    using System.Text.RegularExpressions;

    //Wrapper class for Node control; adds custom Type and IPAddress properties for Capstone data
    internal class DeviceNode : Node
    {
        //Node needs a "Text" string to set the node name, there is not a separate Name property.
        public DeviceNode(string name) : base(name)
        {
        }

        //Added text property validation override
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                //If Text contains a space...
                if (value.IndexOf(' ') >= 0)
                {
                    // Throwing here leaves base.Text unchanged, so the old name stays; for example
                    // "IO 1" is rejected while "IO_1" is accepted.
                    throw (new Exception("Device Name can not contain spaces"));
                }

                //Else...
                base.Text = value;
                NotifyModel();
            }
        }

        //Node imported from the Capstone subclass Devicelist file
        private string type;

        public string Type
        {
            //"get" exposes private local variable to code
            get
            {
                return this.type;
            }

            //"set" validates incoming data before assignment to local variable
            //"value" is an implied parameter containing same data type as the Type property
            set
            {
				//Safe type switch check before messing with Ip settings...  Also, stops it from running on intial
				//class creation.  Can't read state because it isn't set yet when your're in the constructor...
				if (value != null)
				{
					// The reset needs both an old and a new driver. The first assignment from
					// null, or setting Type to null, leaves the connection settings as they are.
					if (type != null)
					{
						// String Equals is ordinal and case-sensitive, so changing "x" to "X"
						// counts as a switch and clears the settings.
						if (!value.Equals(type))
						{
							//Clear out the IP settings whenever you switch device drivers
							IPAddress = null;
							// Assigning null passes the IP address and port checks because both
							// setters skip validation for null, so this reset never throws; each
							// assignment calls NotifyModel on its own.
							Port = null;
							Baud = null;
							DataBits = null;
							Parity = null;
							StopBits = null;
							TerminationString = null;
						}
					}

				}

				//Set pass confirmed value to the local variable
                this.type = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string ipAddress;

        //Jnior4 IP Address
        public string IPAddress
        {
            //"get" exposes private local variable to code
            get
            {
                return this.ipAddress;
            }

            //"set" validates incoming data before assignment to local variable
            //"value" is an implied parameter containing same data type (in this case, string) as the property
            set
            {                
                String ipPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";

                //Test pattern match IF the property is called with any value other than a completely blank string (to allow
                //deletion of the address without causing a crash).  This code was originally added to ensure a null 
                //string didn't say it was incorrectly formatted when it was (yet) just empty.
                if (value != null)
                {
                    // Null and the empty string both skip the check and are stored as they are,
                    // which is how an address is cleared.
                    if (!value.Equals(String.Empty))
                    {
                        Regex reIpAddress = new Regex(ipPattern);
                        bool validIpAddress = reIpAddress.IsMatch(value);

                        //If it isn't a valid pattern...
                        if (!validIpAddress)
                        {
                            //Raise exception to alert the UI we didn't accept the new IP address value
                            throw (new Exception("Invalid IP Address"));
                        }
                    }
                }                

                // Reached only when the value is null, empty or matches the pattern.
                this.ipAddress = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string port;

        public string Port
        {
            get
            {
                return this.port;
            }

            set
            {
                // Null, empty, "RS232" and "AUX" are stored without a range check; every other
                // value goes through the numeric check below.
                if(value != null)
                {
                    if (!value.Equals(""))
                    {
                        //If its not an RS232 device...
                        if (!value.Equals("RS232"))
                        {
							//If its not in the auxiliary pass through port...
							if (!value.Equals("AUX"))
							{
								//Parse and safe convert
								int valueInt = 0;
								// The value must parse as a number in 0 to 65535; for example "502" is
								// stored, while "70000" or "abc" throws and the old port stays.
								bool parsed = Int32.TryParse(value, out valueInt);

								//Validate range
								if (!parsed || valueInt < 0 || valueInt > 65535)
								{
									//Raise exception to alert the UI we didn't accept the new IP port value
									throw (new Exception("Invalid Port"));
								}

							}
                        }
                    }
                }                

                this.port = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string baud;

        /// <summary>
        /// Baud, DataBits, Parity, StopBits and TerminationString store any string without a check,
        /// null included; the Type setter nulls them all on a driver switch.
        /// </summary>
        public string Baud
        {
            get
            {
                return this.baud;
            }

            set
            {
                this.baud = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string dataBits;

        public string DataBits
        {
            get
            {
                return this.dataBits;
            }

            set
            {
                this.dataBits = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string parity;

        public string Parity
        {
            get
            {
                return this.parity;
            }

            set
            {
                this.parity = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string stopBits;

        public string StopBits
        {
            get
            {
                return this.stopBits;
            }

            set
            {
                this.stopBits = value;
                NotifyModel();
            }
        }

        //Node imported from Capstone sub class Devicelist file
        private string terminationString;

        public string TerminationString
        {
            get
            {
                return this.terminationString;
            }

            set
            {
                this.terminationString = value;
                NotifyModel();
            }
        }

		//The Tag index row position of the device node class to create stable node reordering.
		private int row;

		/// <summary>
		/// Row is not touched by the Type reset, so a node keeps its position when its driver
		/// changes.
		/// </summary>
		public int Row
		{
			get
			{
				return this.row;
			}

			set
			{
				this.row = value;
				NotifyModel();
			}
		}
    }
}
