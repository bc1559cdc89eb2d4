/*
 * Holds an update project's title and its ordered list of steps. The step list is created on first
 * read with this object as its parent, so it is never null unless it is set to null.
 */
using System.Xml.Serialization;

namespace JniorUpdateLibrary.LoaderTypes
{
    public class LoadProperties
    {
        string title;
        StepCollection<LoadProperties, LoadProperty> _steps;

        public string Title
        {
            get { return title; }
            set { title = value; }
        }
        public StepCollection<LoadProperties, LoadProperty> Steps
        {
            get
            {
                if (_steps == null)
                {
                    _steps = new StepCollection<LoadProperties, LoadProperty>(this);
                }
                return _steps;
            }
            set { _steps = value; }
        }
    }
}
