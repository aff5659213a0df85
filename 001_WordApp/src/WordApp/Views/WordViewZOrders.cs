/*
 * Defines shared integer z-order ranks, 0 through 10, for the word view's page and editing layers;
 * the fields are static and writable.
 */
using System.Windows;

namespace WordApp.Views
{
    public class WordViewZOrders
    {
        public static int PageZOrder = 0;
        public static int TextEditControlZOrder = 1;
        public static int TextSelectControlZOrder = 2;
        public static int SelectedRulerZOrder = 3;
        public static int SubdocumentEditZOrder = 4;
        public static int TableSelectControlZOrder = 5;
        public static int AutoCorrectZOrder = 6;
        public static int EditGraphicZOrder = 7;
        /// <summary>
        /// Copied from EditGraphicZOrder once, at static initialization, so both hold 7; assigning
        /// EditGraphicZOrder later leaves this value unchanged.
        /// </summary>
        public static int LinkedTextBoxesEditZOrder = EditGraphicZOrder;
        public static int InsertGraphicZOrder = 8;
        public static int HeaderFooterResizeZOrder = 9;
        public static int FillFormsZOrder = 10;
    }
}
