using System;
using System.Text;

using System.ComponentModel;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class Series4UserAddProperty : LoadProperty
    {
        private string _username = "";
        private string _password = "";
        [TypeConverterAttribute(typeof(UserLevelEditor))]
        private UserLevelEditor.UserLevels _userLevel = UserLevelEditor.UserLevels.Control;
        
        
        public Series4UserAddProperty()
        {
        }


        public Series4UserAddProperty(string name)
        {
            Name = name;
        }

        public override string GetTypeName()
        {
            return "Series 4 User Add";
        }

        public override bool RequiresJniorConnection()
        {
            return false;
        }

        
        [Category("Options"), Description("The Name of the user to create")]
        public string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        [Category("Options"), Description("The Passowrd for the new user")]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        [Category("Options"), Description("The Passowrd for the new user")]
        public UserLevelEditor.UserLevels UserLevel
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }


        /// <summary>
        /// the workhorse of this class, this command will call the Series 4 useradd command
        /// it assumes that no user has ever been added before and that this request is comming in shortly 
        /// </summary>
        /// <param name="jniorUpdate">the object on which to make this call</param>
        /// <returns>TRUE it completes succesfully, FALSE if it does not</returns>
        public override bool Execute(JniorUpdate jniorUpdate)
        {
            JniorUpdate = jniorUpdate;

            string results = "";
            StringBuilder sb = new StringBuilder();

            string userLvl = "";

            if (_userLevel == UserLevelEditor.UserLevels.Admin)
                userLvl = " -a";
            if (UserLevelEditor.UserLevels.Control == _userLevel)
                userLvl = " -c";
            if (UserLevelEditor.UserLevels.Disabled == _userLevel)
                userLvl = " -d";

            //the username goes onto the command line and the password answers a prompt, so neither may carry extra lines
            if ((_username != null && _username.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' }) >= 0)
                || (_password != null && _password.IndexOfAny(new char[] { '\r', '\n' }) >= 0))
            {
                JniorUpdate.ReportInformation("Invalid username or password for user add");
                return false;
            }

            JniorUpdate.Telnet.Send("useradd " + _username + userLvl + "\n"); //-a -c -d 
            //we now have a password prompt
            int i = JniorUpdate.Telnet.ScanToPrompt(new string[] { "password", "already exists" }, 10, sb);
            if (i == 0)
            {
                JniorUpdate.Telnet.Send(_password + "\n");

                //check for another password prompt
                i = JniorUpdate.Telnet.ScanToPrompt(new string[] { "password" }, 10, sb);
                if (i == 0)
                {
                    JniorUpdate.Telnet.Send(_password + "\n");

                    //capture the results of this cmmmand and move on
                    i = JniorUpdate.Telnet.ScanToPrompt(new string[] { _username + " added" }, 10, sb);
                    if (i == 0)
                    {
                        results = sb.ToString();
                        results = results.Substring(results.LastIndexOf("\n"));
                        JniorUpdate.ReportInformation("   " + results);
                    }

                }
            }
            else
            {
                JniorUpdate.ReportInformation("User '" + _username + "' already exists");
            }


            //do not break a script because of an already existing user 
            return true;
        }

        public override string ToString()
        {
            return "Series 4 User Add: " + Name;
        }

        public override void Validating(System.ComponentModel.CancelEventArgs e)
        {
        }

        public override bool Verify(JniorUpdate jniorUpdate)
        {
            return true;
        }
    }

    public class UserLevelEditor : System.ComponentModel.StringConverter
    {
        public enum UserLevels { Admin, Control, Guest, Disabled }
        private UserLevels _userLevel = UserLevels.Control;
        [Category("Opeitons"),DisplayName("User Level"), Description(""), DefaultValue(UserLevels.Control)]
        public UserLevels UserLevel
        {
            get { return _userLevel; }
            set { _userLevel = value; }
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }
    }
}
