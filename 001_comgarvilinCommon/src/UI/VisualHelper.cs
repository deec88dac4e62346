/*
 * Walks WPF element trees to find the first child or ancestor of a requested type. The child
 * search goes depth first through the visual tree. The parent search climbs one level at a time
 * and chooses a visual or content parent by the kind of element at each step.
 */
using System.Windows;
using System.Windows.Media;

namespace com.garvilin.Common.UI {
	/// <summary>
	/// ビジュアルヘルパークラス
	/// </summary>
    public class VisualHelper {
        /// <summary>
        /// ビジュアルツリーから子要素を取り出す
        /// </summary>
        /// <typeparam name="childItem">取り出す要素の型</typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        /// <example>
        /// <![CDATA[
        /// ・子要素の取り方
        /// ListView view = VisualHelper.FindVisualChild<ListView>(this);
        /// var scroll = VisualHelper.FindVisualChild<ScrollViewer>(view);
        /// scroll.ScrllToEnd();
        /// ]]>
        /// </example>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject {

            // Each child is tested before its own subtree is searched, so the result is the first
            // match in depth-first pre-order; a deeper match under an earlier sibling wins over a
            // later sibling.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++) {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            // Null means no descendant of the type exists, including when obj has no visual
            // children.
            return null;
        }

        /// <summary>
        /// ビジュアルツリーから親を取り出す
        /// </summary>
        /// <typeparam name="parentItem">取り出す親要素の型</typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static parentItem FindVisualParent<parentItem>(DependencyObject obj)
            where parentItem : DependencyObject {

            // Visuals and 3D visuals use the visual parent. The recursion ends when a parent is
            // null, because null falls through every branch to return null.
            if (obj is Visual || obj is System.Windows.Media.Media3D.Visual3D) {
                DependencyObject parent = VisualTreeHelper.GetParent(obj);
                if (parent != null && parent is parentItem)
                    return (parentItem)parent;

                parentItem parentOfParent = FindVisualParent<parentItem>(parent);
                if (parentOfParent != null)
                    return parentOfParent;

            }
            else if (obj is FrameworkContentElement) {
                // FrameworkContentElement derives from ContentElement, so it must be checked
                // first; it uses its logical Parent, while other content elements use
                // ContentOperations.GetParent.
                DependencyObject parent = ((FrameworkContentElement)obj).Parent;
                if (parent != null && parent is parentItem)
                    return (parentItem)parent;

                parentItem parentOfParent = FindVisualParent<parentItem>(parent);
                if (parentOfParent != null)
                    return parentOfParent;

            }
            else if (obj is ContentElement) {
                DependencyObject parent = ContentOperations.GetParent((ContentElement)obj);
                if (parent != null && parent is parentItem)
                    return (parentItem)parent;

                parentItem parentOfParent = FindVisualParent<parentItem>(parent);
                if (parentOfParent != null)
                    return parentOfParent;
            }

            return null;
        }
    }
}
