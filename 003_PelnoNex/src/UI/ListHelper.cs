/*
 * Sets up two shared image lists of 16 and 32 pixel icons from numbered resource images and gives
 * each entry a key by its position. It also sets the labels of the filter menus, fills combo boxes
 * with view and search-mode choices, and sets the menu labels and alternate row color of an
 * ObjectListView. Init must run before any code looks up image keys in the shared lists.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using System.Drawing;
using nav.listv;

namespace PelnoNex.UI
{
    class ListHelper
    {
        /// <summary>
        /// Static and shared by every caller; both lists stay empty until Init fills them.
        /// </summary>
        internal static ImageList glob_imglist_small = new ImageList();
        internal static ImageList glob_imglist_large = new ImageList();

        internal static void Init()
        {
            LoadImages(glob_imglist_small, "glob_imglist_small", 16);
            glob_imglist_small.TransparentColor = Color.Transparent;
            // Naming after the images are loaded matters: the keys are given by position.
            AppliImageNames(glob_imglist_small);

            LoadImages(glob_imglist_large, "glob_imglist_large", 32);
            glob_imglist_large.TransparentColor = Color.Transparent;
            AppliImageNames(glob_imglist_large);


            // These are static fields, so the labels hold for every filter menu built after this
            // point.
            FilterMenuBuilder.APPLY_LABEL = T._("Anwenden");
            FilterMenuBuilder.CLEAR_ALL_FILTERS_LABEL = T._("Alle Suchfilter löschen");
            FilterMenuBuilder.FILTERING_LABEL = T._("Filterung");
            FilterMenuBuilder.SELECT_ALL_LABEL = T._("Alle auswählen");
        }

        /// <summary>
        /// The resources hold the images of a list one by one (name_0, name_1, ...), since Mono
        /// cannot write the ImageListStreamer of a whole list.
        /// </summary>
        internal static void LoadImages(ImageList ilist, string name, int size)
        {
            // Set size and depth before adding images: a WinForms ImageList clears its images when
            // ImageSize or ColorDepth changes, and images added later are scaled to ImageSize.
            ilist.ColorDepth = ColorDepth.Depth32Bit;
            ilist.ImageSize = new Size(size, size);
            Image image;
            // Loading stops at the first index with no image, so the numbers must run without
            // gaps. For example, resources name_0 to name_25 give 26 images, and name_26 returns
            // null and ends the loop. If name_0 is missing, the list stays empty.
            for (int i = 0; (image = global::PelnoNex.res.ResourceManager.GetObject(name + "_" + i) as Image) != null; i++)
                ilist.Images.Add(image);
        }

        /// <summary>
        /// Keys are assigned by position, so the resource images of both lists must hold the same
        /// icons in the same order; a key past a list's image count throws, and reordering the
        /// images silently swaps icons.
        /// </summary>
        private static void AppliImageNames(ImageList ilist)
        {
            // Keys run from index 0 to 25, so each list needs at least 26 images.
            ilist.Images.SetKeyName(0, "add_delete.png");
            ilist.Images.SetKeyName(1, "check.png");
            ilist.Images.SetKeyName(2, "add_edit.png");
            ilist.Images.SetKeyName(3, "map.png");
            ilist.Images.SetKeyName(4, "up.png");
            ilist.Images.SetKeyName(5, "down.png");
            ilist.Images.SetKeyName(6, "download.png");
            ilist.Images.SetKeyName(7, "upload.png");

            ilist.Images.SetKeyName(8, "logoball.png");

            ilist.Images.SetKeyName(9, "full_transp.png");
            ilist.Images.SetKeyName(10, "full_green.png");
            ilist.Images.SetKeyName(11, "full_orange.png");
            ilist.Images.SetKeyName(12, "full_red.png");

            ilist.Images.SetKeyName(13, "mon_adr.png");
            ilist.Images.SetKeyName(14, "mon_car.png");
            ilist.Images.SetKeyName(15, "mon_hae.png");
            ilist.Images.SetKeyName(16, "mon_mit.png");

            ilist.Images.SetKeyName(17, "about.png");
            ilist.Images.SetKeyName(18, "add_new.png");
            ilist.Images.SetKeyName(19, "options.png");

            ilist.Images.SetKeyName(20, "as_kombi.png");
            ilist.Images.SetKeyName(21, "as_arbeit.png");
            ilist.Images.SetKeyName(22, "as_bereit.png");
            ilist.Images.SetKeyName(23, "as_lenken.png");
            ilist.Images.SetKeyName(24, "as_lzu.png");
            ilist.Images.SetKeyName(25, "as_ruhe.png");

        }

        internal static void InitListViewSelect(ComboBox cb)
        {
            // The items hold only display strings, so callers can tell the choices apart only by
            // SelectedIndex, 0 to 4 in this order. Clearing first keeps a repeated call from
            // adding duplicate entries.
            cb.Items.Clear();
            cb.Items.AddRange(new object[] { T._("Kleine Symbole"), T._("Große Symbole"), T._("Liste"), T._("Tilel"), T._("Details") });
        }

        internal static void InitListSearchFilterSelect(ComboBox cb)
        {
            // There are three search modes at indexes 0 to 2, and the order here sets those
            // indexes.
            cb.Items.Clear();
            cb.Items.AddRange(new object[] { T._("Jeder Text (Alles durchsuchen)"), T._("Prefix (Fängt an mit)"), T._("Regex (Fortgeschrittene Benutzer)") });
        }

        internal static void InitLanguage(ObjectListView fastList)
        {
            // Keep the '{0}' slot in these strings, because the list view fills it with a column's
            // name.
            fastList.MenuLabelSortAscending = T._("Aufsteigend Sortieren nach '{0}'");
            fastList.MenuLabelSortDescending = T._("Absteigend Sortieren nach '{0}'");
            fastList.MenuLabelGroupBy = T._("Grupieren nach '{0}'");
            fastList.MenuLabelLockGroupingOn = T._("Sperre gruppierung auf '{0}'");
            fastList.MenuLabelUnlockGroupingOn = T._("Entsperre gruppierung für '{0}'");
            fastList.MenuLabelTurnOffGroups = T._("Gruppen ausschalten");
            fastList.MenuLabelUnsort = T._("Unsort");
            fastList.MenuLabelColumns = T._("Spalten");
            fastList.MenuLabelSelectColumns = T._("Spalten auswählen...");

            // A light gray, with each channel at 238 of 255, colors every other row.
            fastList.AlternateRowBackColor = Color.FromArgb(238, 238, 238);
        }
    }
}
