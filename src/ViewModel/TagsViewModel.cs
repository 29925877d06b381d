using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelvoRo.DataLogical;

namespace PelvoRo.ViewModel
{
    /// <summary>
    /// The tag tree of TagsView. It works on the shared tag entities, so ticks and edits show in
    /// every view of the same tags.
    /// </summary>
    public class TagsViewModel : ViewModelBase
    {
        /// <summary>
        /// Unticks the whole tree, then ticks the given tags. A null collection opens the tree for
        /// management only.
        /// </summary>
        public TagsViewModel(ICollection<Tag> selectedTags)
        {
            IsManagementOnly = selectedTags == null;
            foreach (Tag tag in GetAllTags(RootTags))
            {
                tag.IsChecked = false;
            }
            if (selectedTags != null)
            {
                foreach (Tag tag in selectedTags)
                {
                    tag.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Z_Connection's own list, so a root added or removed here is seen everywhere.
        /// </summary>
        public ObservableCollection<Tag> RootTags
        {
            get { return Z_Connection.RootTags; }
        }

        public bool IsManagementOnly { get; private set; }

        /// <summary>
        /// Leaves in tickedTags exactly the tags of the tree that are ticked.
        /// </summary>
        public void TickTags(ICollection<Tag> tickedTags)
        {
            List<Tag> ticked = GetAllTags(RootTags).Where(t => t.IsChecked == true).ToList();
            foreach (Tag tag in tickedTags.Except(ticked).ToList())
            {
                tickedTags.Remove(tag);
            }
            foreach (Tag tag in ticked.Except(tickedTags).ToList())
            {
                tickedTags.Add(tag);
            }
        }

        /// <summary>
        /// Deletes the tag with all its descendants, children first.
        /// </summary>
        public void DeleteTag(Tag tag)
        {
            foreach (Tag child in tag.Children.ToList())
            {
                DeleteTag(child);
            }
            if (tag.Parent == null)
            {
                RootTags.Remove(tag);
            }
            Z_Connection.Entities.Tags.DeleteObject(tag);
        }

        private static IEnumerable<Tag> GetAllTags(IEnumerable<Tag> tags)
        {
            foreach (Tag tag in tags)
            {
                yield return tag;
                foreach (Tag descendant in GetAllTags(tag.Children))
                {
                    yield return descendant;
                }
            }
        }
    }
}
