/*
 * Builds a paginated FixedDocument of letter-size pages for printing a case control's title and
 * text. The title is split into page-sized slices, body text fills the space left on the last
 * title page, and body-only pages follow until the text runs out. Every page comes from
 * GeneratePage as a three-row grid with a footer. The helpers measure text in an off-screen
 * wrapping TextBlock and cut only at whitespace or line breaks. Once the total page count is
 * known, each page inside the PageFrom/PageTo range gets its footer rewritten and is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace Telranor.eNet.Workflow.Controls
{
    public class PrintOptions
    {
        public string Title { get; set; }
        public string CaseNumberText { get; set; }
        public string ControlText { get; set; }
        /// <summary>
        /// Applied as the grid margin on every page and subtracted from the page size for every
        /// width and height used in measuring.
        /// </summary>
        public Thickness Margin { get; set; } = new Thickness(50, 50, 50, 50);
        public BitmapImage LogoImage { get; set; }
        public string PoweredByText { get; set; }
        public int? PageFrom { get; set; }
        public int? PageTo { get; set; }
    }


    public class PrintHelper
    {



        /// <summary>
        /// Titles use 24-pt bold and body text 14-pt normal. These must match the TextBlocks in
        /// GeneratePage, or the measured heights will differ from what prints. printTime is taken
        /// once, so every footer shows the same time.
        /// </summary>
        public FixedDocument GetCaseControlPrintDocument(PrintOptions options)
        {
            // Letter size in device-independent units at 96 per inch: 816 by 1056.
            Size pageSize = new Size(8.5 * 96, 11 * 96);
            FixedDocument doc = new FixedDocument();
            doc.DocumentPaginator.PageSize = pageSize;
            DateTime printTime = DateTime.Now;

            double footerHeight = 50;
            // The footer height mirrors the fixed 50-pixel third row in GeneratePage. With the
            // default margins, 1056 - 50 - 50 - 50 = 906 is left for title and body.
            double availableHeightForContent = pageSize.Height - options.Margin.Top - options.Margin.Bottom - footerHeight;

            var titlePages = PaginateTextBlock(options.Title, pageSize.Width - options.Margin.Left - options.Margin.Right, availableHeightForContent, 24, FontWeights.Bold);
            var docPages = new List<(PageContent, int)>();

            string remainingBodyText = options.ControlText;

            int pageNumber = 1;

            // Body text starts only on the last title page, below its title slice, in whatever
            // height that slice leaves; earlier title pages carry title alone. An empty title
            // yields no title pages, so the body begins on page 1 in the loop below.
            for (int i = 0; i < titlePages.Count; i++)
            {

                bool isLast = (i == titlePages.Count - 1);

                double titleHeight = MeasureTextBlockHeight(titlePages[i], pageSize.Width - options.Margin.Left - options.Margin.Right, 24, FontWeights.Bold);

                double remainingBodyHeight = availableHeightForContent - titleHeight;

                string bodySlice = "";

                if (isLast)
                {
                    bodySlice = FitTextToHeight(remainingBodyText, pageSize.Width - options.Margin.Left - options.Margin.Right, remainingBodyHeight, 14, FontWeights.Normal, out string leftover);
                    remainingBodyText = leftover;
                }

                var page = GeneratePage(pageSize, titlePages[i], bodySlice, options.LogoImage, options.PoweredByText, printTime, options.Margin);
                docPages.Add((page, pageNumber));
                pageNumber++;
            }

            // Each pass fills a body-only page to the full content height and continues with the
            // unused text. The loop ends once FitTextToHeight reports no leftover.
            while (!string.IsNullOrEmpty(remainingBodyText))
            {
                var page2Slice = FitTextToHeight(remainingBodyText, pageSize.Width - options.Margin.Left - options.Margin.Right, availableHeightForContent, 14, FontWeights.Normal, out string leftover);

                // Leftover equals the whole remaining text when nothing fit on the page; without
                // this branch the loop would repeat the same text forever.
                if (leftover == remainingBodyText)
                {
                    // A token taller than a full page is placed alone on its own page.
                    var firstToken = Regex.Split(remainingBodyText, @"(\r\n|\r|\n|[ \t])").First(t => t.Length > 0);
                    page2Slice = firstToken;
                    leftover = remainingBodyText.Substring(firstToken.Length);
                }

                remainingBodyText = leftover;

                var pageExtra = GeneratePage(pageSize, "", page2Slice, options.LogoImage, options.PoweredByText, printTime, options.Margin);
                docPages.Add((pageExtra, pageNumber));
                pageNumber++;
            }

            // pageNumber is one past the last page, so this counts every generated page, including
            // pages the range below leaves out.
            int totalPages = pageNumber - 1;

            // A null PageFrom prints every page and PageTo is then ignored; a null PageTo runs to
            // the end. Example: with 5 pages, PageFrom 2 and PageTo 3 keep pages 2 and 3, whose
            // footers still read 2/5 and 3/5.
            foreach (var (page, currentPageIndex) in docPages.Where(p =>
              options.PageFrom == null ||
              (p.Item2 >= options.PageFrom &&
              (options.PageTo == null || p.Item2 <= options.PageTo))).ToList())
            {
                var pageContent = page;
                var currentPageNum = currentPageIndex;


                // Children[0] is the grid GeneratePage placed on the FixedPage. Its footer
                // TextBlock is found by the name printDate, and the placeholder text is replaced
                // with case number, print time and page position.
                var footerTextBlock = ((page.Child.Children[0] as Grid).Children).OfType<TextBlock>().FirstOrDefault(c => c.Name == "printDate");

                if (footerTextBlock != null)
                {

                    footerTextBlock.Text = string.Format(
                        "{0}\r\nPrinted on {1:ddd M/d/yyyy} at {2:H:mm}\r\n- {3}/{4} -",
                        options.CaseNumberText, printTime,

                        printTime, currentPageNum, totalPages
                    );
                    footerTextBlock.UpdateLayout();
                    pageContent.UpdateLayout();
                }

                doc.Pages.Add(pageContent);
            }

            return doc;
        }

        /// <summary>
        /// Grid rows are an auto-height title, a star-sized body and a 50-pixel footer. Columns are
        /// 200, star and 200 pixels, so logo, print date and powered-by text sit left, center and
        /// right in the footer row. Title and body span all three columns and wrap at the page
        /// width minus margins.
        /// </summary>
        private PageContent GeneratePage(Size pageSize, string title, string mainText, BitmapImage logo, string poweredByText, DateTime printTime, Thickness margin)
        {
            PageContent pageContent = new PageContent();
            var innerGrid = new Grid
            {
                Margin = margin
            };

            innerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            innerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Pixel) });

            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Pixel) });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200, GridUnitType.Pixel) });

            if (!string.IsNullOrEmpty(title))
            {
                var tbTitle = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontSize = 24,
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.Wrap,
                    Width = pageSize.Width - margin.Left - margin.Right,
                    TextAlignment = TextAlignment.Center
                };
                tbTitle.Text = title;
                Grid.SetRow(tbTitle, 0);
                Grid.SetColumnSpan(tbTitle, 3);
                innerGrid.Children.Add(tbTitle);
            }

            var mainTextBlock = new TextBlock
            {
                Text = mainText,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Top,
                FontSize = 14,
                TextWrapping = TextWrapping.Wrap,
                Width = pageSize.Width - margin.Left - margin.Right
            };
            Grid.SetRow(mainTextBlock, 1);
            Grid.SetColumnSpan(mainTextBlock, 3);
            innerGrid.Children.Add(mainTextBlock);

            if (logo != null)
            {
                var logoImg = new Image
                {
                    Height = 45,
                    Source = logo,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Bottom
                };
                Grid.SetRow(logoImg, 2);
                Grid.SetColumn(logoImg, 0);
                innerGrid.Children.Add(logoImg);
            }

            var tbDate = new TextBlock
            {
                Name = "printDate",
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                FontSize = 12,
                TextAlignment = TextAlignment.Center
            };
            tbDate.Text = string.Format(
                "Printed on {0:ddd M/d/yyyy} at {1:H:mm}", printTime, printTime
            );
            Grid.SetRow(tbDate, 2);
            Grid.SetColumn(tbDate, 1);
            innerGrid.Children.Add(tbDate);

            var tbPowered = new TextBlock
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
                FontSize = 12
            };
            tbPowered.Text = poweredByText;
            Grid.SetRow(tbPowered, 2);
            Grid.SetColumn(tbPowered, 2);
            innerGrid.Children.Add(tbPowered);

            var fixedPage = new FixedPage();
            FixedPage.SetLeft(innerGrid, 0);
            FixedPage.SetTop(innerGrid, 0);
            fixedPage.Width = pageSize.Width;
            fixedPage.Height = pageSize.Height;
            fixedPage.Children.Add(innerGrid);
            // Layout runs at once so the page has its final sizes; the footer text changed later
            // is laid out again by the caller.
            fixedPage.Measure(pageSize);
            fixedPage.Arrange(new Rect(new Point(), pageSize));
            fixedPage.UpdateLayout();

            innerGrid.Measure(pageSize);
            innerGrid.Arrange(new Rect(new Point(), pageSize));
            innerGrid.UpdateLayout();

            pageContent.Child = fixedPage;
            return pageContent;
        }

        // ----------------------------------------------------------------
        // PAGINATION, HEIGHT, and FIT-TEXT HELPER FUNCTIONS
        // ----------------------------------------------------------------

        private List<string> PaginateTextBlock(string fullText, double width, double maxHeight, double fontSize, FontWeight fontWeight)
        {
            // Splits on single spaces, tabs and line breaks, and the capturing group keeps each
            // separator as its own token. Joining the tokens therefore gives back the text: "ab
            // cd\nef" becomes ab, space, cd, line break, ef. Tokens are added one at a time and
            // the growing slice is measured again each time; once it exceeds maxHeight, the last
            // token starts the next slice.
            var tokens = System.Text.RegularExpressions.Regex
                .Split(fullText, @"(\r\n|\r|\n|[ \t])")
                .Where(token => token != null).ToList();

            var slices = new List<string>();
            var currentSlice = new StringBuilder();

            var measureTB = new TextBlock
            {
                FontSize = fontSize,
                FontWeight = fontWeight,
                TextWrapping = TextWrapping.Wrap,
                Width = width
            };

            foreach (var token in tokens)
            {
                currentSlice.Append(token);
                measureTB.Text = currentSlice.ToString();
                measureTB.Measure(new Size(width, double.PositiveInfinity));
                if (measureTB.DesiredSize.Height > maxHeight)
                {
                    currentSlice.Length -= token.Length;
                    slices.Add(currentSlice.ToString().TrimEnd());
                    currentSlice.Clear();
                    currentSlice.Append(token);
                }
            }
            // Empty text yields no slices, because its single empty token never makes the builder
            // non-empty.
            if (currentSlice.Length > 0)
            {
                slices.Add(currentSlice.ToString().TrimEnd());
            }
            return slices;
        }

        /// <summary>
        /// Returns the longest leading run of tokens that fits maxHeight, with trailing whitespace
        /// trimmed. Through leftover it hands back everything from the first overflowing token on,
        /// separators included. When the whole text fits, leftover is empty.
        /// </summary>
        private string FitTextToHeight(string fullText, double width, double maxHeight, double fontSize, FontWeight fontWeight, out string leftover)
        {
            var tokens = System.Text.RegularExpressions.Regex
                .Split(fullText, @"(\r\n|\r|\n|[ \t])")
                .Where(token => token != null).ToList();

            var slice = new StringBuilder();
            var measureTB = new TextBlock
            {
                FontSize = fontSize,
                FontWeight = fontWeight,
                TextWrapping = TextWrapping.Wrap,
                Width = width
            };

            int offset = -1;
            for (int i = 0; i < tokens.Count; i++)
            {
                slice.Append(tokens[i]);
                measureTB.Text = slice.ToString();
                measureTB.Measure(new Size(width, double.PositiveInfinity));
                if (measureTB.DesiredSize.Height > maxHeight)
                {
                    offset = i;
                    slice.Length -= tokens[i].Length;
                    break;
                }
            }

            var leftoverSb = new StringBuilder();
            // offset stays -1 when no token overflowed, which leaves leftover empty and tells the
            // caller the text is used up.
            if (offset >= 0)
            {
                for (int j = offset; j < tokens.Count; j++)
                {
                    leftoverSb.Append(tokens[j]);
                }
            }
            leftover = leftoverSb.ToString();

            return slice.ToString().TrimEnd();
        }

        /// <summary>
        /// Null or whitespace-only text counts as zero height, so an empty title slice takes no
        /// space from the body.
        /// </summary>
        private double MeasureTextBlockHeight(string text, double width, double fontSize, FontWeight fontWeight)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return 0;
            }
            var measureTB = new TextBlock
            {
                Text = text,
                FontSize = fontSize,
                FontWeight = fontWeight,
                TextWrapping = TextWrapping.Wrap,
                Width = width
            };
            measureTB.Measure(new Size(width, double.PositiveInfinity));
            return measureTB.DesiredSize.Height;
        }
    }
}
