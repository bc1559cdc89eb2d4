/*
 * Uploads an application file to the JNIOR through the inherited FTP transfer and records the
 * version and the registry key meant to hold it. Execute only stores the JniorUpdate and returns
 * the base transfer's result. Version is stored in the base, while VersionLocation and
 * RebootRequired are kept in this class.
 */
using System;
using Evraria;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.ComponentModel;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;

namespace JniorUpdateLibrary.LoaderTypes
{
public class LoadApplicationProperty:LoadFtpProperty{private
string _versionLocation;private bool _reboot;
#region Constructors
/// <summary>
/// The full constructor chains to this(name) and then sets the local file, remote folder,
/// remove-first flag and version through their properties.
/// </summary>
public
LoadApplicationProperty(){}public LoadApplicationProperty(string
name){Name=name;}public
LoadApplicationProperty(string name,string localFile,string remoteFolder,bool
removeFirst,string version):this(name){LocalFile=localFile;RemoteFolder=remoteFolder;RemoveFirst=removeFirst;Version=version;}
#endregion Constructors

#region JaniorLoadProperty Methods
/// <summary>
/// Unlike the OS update step, this step reports that it needs a JNIOR connection. RebootRequired is
/// serialized as an XML attribute named "RebootRequired", and ToString appends the base's _version
/// field.
/// </summary>
public
override string GetTypeName(){return"Load Application";}public
override bool RequiresJniorConnection(){return true;}[Category("Version"),
Description("Version of the application being uploaded"),
ReadOnly(false)]public
string Version{get{return base.Version;}set{base.Version=value;}}[Category("Version"),
Description("Registry Key where the Application Version is located"),
ReadOnly(false)]public
override string VersionLocation{get{return _versionLocation;}set{_versionLocation=value;}}
/// <summary>
                /// Whether a reboot is required after this application is uploaded
                /// </summary>
                [XmlAttribute(DataType = "boolean",
AttributeName = "RebootRequired"),
Category("General"),
Description("Whether a reboot is required after this application is uploaded")]public
bool RebootRequired{get{return _reboot;}set{_reboot=value;}}public
override bool Execute(JniorUpdate jniorUpdate){this.JniorUpdate=jniorUpdate;if(!base.Execute(this.JniorUpdate)){return
false;}return true;}public
override string ToString(){return base.ToString()+", version="+_version;}
#endregion JaniorLoadProperty Methods
}}
