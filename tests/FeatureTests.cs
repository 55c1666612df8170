/*
 * Checks Feature's selection and size rules directly, without the engine or the Model.
 */
using Cyvator.QUARC.UX;
using Xunit;

namespace Cyvator.QUARC.UX.Tests {
    /// <summary>
    /// The selection rules of Feature that planning rests on.
    /// </summary>
    public class FeatureTests
    {
        private static Feature Parent(params Feature[] children) {
            Feature parent = new Feature("parent");
            foreach (Feature child in children) {
                parent.Children.Add(child);
            }
            return parent;
        }

        /// <summary>
        /// With one of three children checked, the parent is indeterminate. Checking the parent
        /// skips the unlicensed child, so the parent stays null, and unchecking it leaves the
        /// parent and the first child false.
        /// </summary>
        [Fact]
        public void ParentIsTriStateAndSkipsUnlicensedChildren() {
            Feature a = new Feature("a"), b = new Feature("b"), c = new Feature("c");
            Feature parent = Parent(a, b, c);

            a.IsChecked = true;
            Assert.Null(parent.IsChecked);

            c.IsLicensed = false;
            parent.IsChecked = true;
            Assert.Equal(new bool?[] { true, true, false }, new[] { a.IsChecked, b.IsChecked, c.IsChecked });
            Assert.Null(parent.IsChecked);

            parent.IsChecked = false;
            Assert.False(parent.IsChecked);
            Assert.False(a.IsChecked);
        }

        /// <summary>
        /// Two features share a dependency. It stays checked while either still holds it and is
        /// disabled while both do; it is released and re-enabled only after both are unchecked.
        /// </summary>
        [Fact]
        public void DependencyStaysCheckedUntilTheLastReferenceIsReleased() {
            Feature shared = new Feature("shared");
            Feature a = new Feature("a", shared), b = new Feature("b", shared);

            a.IsChecked = true;
            b.IsChecked = true;
            Assert.True(shared.IsChecked);
            Assert.False(shared.IsEnabled);

            a.IsChecked = false;
            Assert.True(shared.IsChecked);

            b.IsChecked = false;
            Assert.False(shared.IsChecked);
            Assert.True(shared.IsEnabled);
        }

        /// <summary>
        /// Sizes 10 and 20 plus the shared 5, counted once, give 35 installed, and 35 selected once
        /// the parent is checked.
        /// </summary>
        [Fact]
        public void SharedDependencyCountsOnceInSizes() {
            Feature shared = new Feature("shared") { InstalledSize = 5 };
            Feature parent = Parent(new Feature("a", shared) { InstalledSize = 10 }, new Feature("b", shared) { InstalledSize = 20 });

            Assert.Equal(35UL, parent.InstalledSizeWithDependencies);
            parent.IsChecked = true;
            Assert.Equal(35UL, parent.SelectedSizeWithDependencies);
        }
    }
}
