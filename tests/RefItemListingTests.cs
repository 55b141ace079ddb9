/*
 * Drives RefItemListingViewModel against a shared list of three reference folders, A, B and C, and
 * checks the resulting order by their display names. Each test sets the view model's item property
 * first and then executes the matching command.
 */
using System.Collections.ObjectModel;
using System.Linq;
using BranoVex.Models;
using BranoVex.ViewModels;
using Xunit;

namespace BranoVex.Tests
{
    /// <summary>
    /// The reference folders' priority, driven as the listing view drives it: the item is set
    /// first, then the command runs.
    /// </summary>
    public class RefItemListingTests
    {
        private readonly RootSubFolder a = new RootSubFolder { RefDisplayName = "A" };
        private readonly RootSubFolder b = new RootSubFolder { RefDisplayName = "B" };
        private readonly RootSubFolder c = new RootSubFolder { RefDisplayName = "C" };
        private readonly ObservableCollection<RootSubFolder> referenceFolders;
        private readonly RefItemListingViewModel listing;

        public RefItemListingTests()
        {
            referenceFolders = new ObservableCollection<RootSubFolder> { a, b, c };
            listing = new RefItemListingViewModel(referenceFolders);
        }

        private string Order()
        {
            return string.Join(",", referenceFolders.Select(x => x.RefDisplayName));
        }

        [Fact]
        public void DroppingAFolderOnAnotherMovesItToThatPlace()
        {
            // A is dropped on C, the last of the three, so A ends up last and B and C each move up
            // one place.
            listing.insertedRefItem = a;
            listing.targetRefItem = c;
            listing.refItemInsertedCommand.Execute(null);

            Assert.Equal("B,C,A", Order());
        }

        [Fact]
        public void ReceivedFolderIsAddedOnlyWhenNotListedYet()
        {
            listing.incomingRefItem = new RootSubFolder { RefDisplayName = "D" };
            listing.RefItemReceivedCommand.Execute(null);
            // b is the same object that is already listed, so this second command must leave the
            // list unchanged.
            listing.incomingRefItem = b;
            listing.RefItemReceivedCommand.Execute(null);

            Assert.Equal("A,B,C,D", Order());
        }

        [Fact]
        public void RemovedFolderLeavesTheList()
        {
            listing.RemovedRefItem = b;
            listing.RefItemRemovedCommand.Execute(null);

            Assert.Equal("A,C", Order());
        }
    }
}
