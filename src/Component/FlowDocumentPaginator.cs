/*
 * Wraps the paginator of a FlowDocument so every page it returns carries a header and a
 * page-number footer. Page count, size and source pass straight through to the wrapped paginator,
 * and only GetPage adds anything. Page width, height and padding are copied from the document when
 * the paginator is built, and GetPage places text with those copies. The three public fields set
 * the header's typeface name, size and brush and are read again for each page.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace PelvoRo.Component
{
    public class FlowDocumentPaginator : DocumentPaginator
    {
        public string m_typefaceName = "宋体";
        public int m_headerFontSize = 16;
        public Brush m_headerBrush = Brushes.Black;

        private readonly DocumentPaginator m_flowDocumentPaginator;
        private readonly double m_pageWidth;
        private readonly double m_pageHeight;
        private readonly Thickness m_pagePadding;
        private readonly DateTime m_date;//页眉页脚的日期

        public FlowDocumentPaginator(FlowDocument document,DateTime date)
        {
            // The copies taken below do not follow later changes to the document, and the PageSize
            // setter does not update them either.
            m_flowDocumentPaginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            m_pageWidth = document.PageWidth;
            m_pageHeight = document.PageHeight;
            m_pagePadding = document.PagePadding;
            m_date = date;
        }

        public override bool IsPageCountValid
        {
            get
            {
                return m_flowDocumentPaginator.IsPageCountValid;
            }
        }

        public override int PageCount
        {
            get
            {
                return m_flowDocumentPaginator.PageCount;
            }
        }

        public override Size PageSize
        {
            get
            {
                return m_flowDocumentPaginator.PageSize;
            }
            set
            {
                m_flowDocumentPaginator.PageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            get
            {
                return m_flowDocumentPaginator.Source;
            }
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            DocumentPage documentPage = m_flowDocumentPaginator.GetPage(pageNumber);
            ContainerVisual containerVisual = new ContainerVisual();
            // The page's own visual is added first and the overlay second, so header and footer
            // draw on top of the content.
            containerVisual.Children.Add(documentPage.Visual);
            DrawingVisual drawingVisual = new DrawingVisual();
            using (DrawingContext drawingContext = drawingVisual.RenderOpen())
            {
                Typeface typeface = new Typeface(new FontFamily(m_typefaceName), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);
                FormattedText headerText1 = new FormattedText(m_date.ToString("D"), CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, m_headerFontSize, m_headerBrush);
                FormattedText headerText2 = new FormattedText("蓝桥文创", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, m_headerFontSize, m_headerBrush);

                // Centres the header inside the top padding: with Top 60 and a text height of 20,
                // y is 20.
                double y = (m_pagePadding.Top - headerText1.Height) / 2;
                drawingContext.DrawText(headerText1, new Point(m_pagePadding.Left, y));
                // Right-aligns the label at the right padding: x is page width minus right padding
                // minus text width.
                drawingContext.DrawText(headerText2, new Point(m_pageWidth - m_pagePadding.Right - headerText2.Width, y));

                Typeface pageNumberTypeface = new Typeface("Times New Roman");
                // pageNumber is zero-based, so the first page shows 1; the total is the wrapped
                // paginator's PageCount when the page is built.
                string str = string.Format("第{0}页/共{1}页", pageNumber + 1, PageCount);
                FormattedText pageNumberText = new FormattedText(str, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, pageNumberTypeface, 14, Brushes.Black);
                double x = (m_pageWidth - pageNumberText.Width) / 2;
                // For example, a height of 1056 and a bottom padding of 60 give y2 = 1026.
                double y2 = m_pageHeight + m_pagePadding.Bottom - 90;
                drawingContext.DrawText(pageNumberText, new Point(x, y2));
            }
            containerVisual.Children.Add(drawingVisual);
            return new DocumentPage(containerVisual);
        }
    }
}
