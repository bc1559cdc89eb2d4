/*
 * Property-grid editor that opens a modal file-open dialog and returns the chosen path. It returns
 * the incoming value unchanged if the dialog is cancelled or no editor service is available. The
 * dialog starts in the folder of the edited property's AbsoluteFile.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms.Design;

namespace JniorUpdateLibrary.LoaderTypes
{
	// Property Type Converters
	#region File Type Converters

	class AddFileEditor2 : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle( ITypeDescriptorContext context )
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue( ITypeDescriptorContext context, IServiceProvider provider, object value )
		{
			IWindowsFormsEditorService editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			if (editorService != null)
			{
				var openDialog = new System.Windows.Forms.OpenFileDialog();
				try
				{
					// A non-LoadProperty instance or an unusable path throws here; it is logged
					// and the dialog falls back to the My Computer special folder.
					var prop = (LoadProperty)context.Instance;
					var file = new FileInfo(prop.AbsoluteFile);
					openDialog.InitialDirectory = file.Directory.FullName;
				}
				catch( Exception ea )
				{
					Evraria.AppLog.Error( ea.ToString() );
					openDialog.InitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyComputer );
				}
				if (openDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					return openDialog.FileName;
				}
			}
			return value;
		}
	}
	#endregion
}
