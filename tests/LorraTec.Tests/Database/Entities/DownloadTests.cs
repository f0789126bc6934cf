using LorraTec.Database.Entities;
using Xunit;

namespace LorraTec.Tests.Database.Entities
{
    public class DownloadTests
    {
        /// <summary>
        /// DownloadsDialog checks a category node to select all its books: the value must reach
        /// grandchildren too.
        /// </summary>
        [Fact]
        public void IsCheckedReachesEveryDescendant()
        {
            var root = new Download();
            var child = new Download();
            var grandchild = new Download();
            root.Children.Add(child);
            child.Children.Add(grandchild);
            child.IsChecked = false;

            root.IsChecked = true;

            Assert.True(child.IsChecked);
            Assert.True(grandchild.IsChecked);
        }
    }
}
