/*
 * The steps of an update project: a list that makes its owner the parent of every step put into
 * it, including the steps XmlSerializer adds when a project is read.
 */
using System.Collections.ObjectModel;

namespace JniorUpdateLibrary.LoaderTypes
{
    public interface IStepItem<T>
    {
        T Parent { get; set; }
    }

    public class StepCollection<TParent, TItem> : Collection<TItem> where TItem : IStepItem<TParent>
    {
        private TParent _parent;

        public StepCollection(TParent parent)
        {
            _parent = parent;
        }

        protected override void InsertItem(int index, TItem item)
        {
            item.Parent = _parent;
            base.InsertItem(index, item);
        }
    }
}
