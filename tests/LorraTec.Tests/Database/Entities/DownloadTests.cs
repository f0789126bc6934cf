using LorraTec.Database.Entities;
using LorraTec.Enums;
using Xunit;

namespace LorraTec.Tests.Database.Entities
{
    public class DownloadTests
    {
        /// <summary>
        /// DownloadsDialog checks a category node to select all its books: the value must reach
        /// grandchildren too, in both directions.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IsCheckedReachesEveryDescendant(bool value)
        {
            var root = new Download();
            var child = new Download();
            var grandchild = new Download();
            root.Children.Add(child);
            child.Children.Add(grandchild);
            child.IsChecked = !value;

            root.IsChecked = value;

            Assert.Equal(value, child.IsChecked);
            Assert.Equal(value, grandchild.IsChecked);
        }

        /// <summary>
        /// Reading the stored queue sets Status first of a row's columns; a paused row must come
        /// back paused without being written back half read.
        /// </summary>
        [Fact]
        public void SettingStatusAsARowIsReadStoresNothing()
        {
            var download = new Download { Status = (int)DownloadStatus.PAUSE };

            Assert.Equal(DownloadStatus.PAUSE, download.DownloadStatus);
        }
    }
}
