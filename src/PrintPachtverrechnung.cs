/*
 * Builds a WPF FixedDocument of lease statements for a print dialog or a preview, with one or more
 * pages for each Paechter and Verpaechter pair that share at least one field.
 * CreatePachtverrechnung walks every pair returned by DatabaseManager and turns each field
 * into a semicolon-joined row string. CreatePachtverrechnungPages then lays out the fold marks,
 * header, addresses, title, introduction and table pages, followed by the total row, tax text,
 * custom message and footer. Whenever one of those closing sections is estimated not to fit, it
 * opens a continuation page. All layout methods share one mutable cursor, globalYPosition: every
 * page start resets it to StartYPosition, and each Add method either advances it or places its
 * element relative to it, so the calls only work in the order shown. Text templates and images are
 * read from per-person folders under the DataPath setting, and text templates fall back to a
 * shared Templates folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using TerraAdmin.Models;
using Path = System.IO.Path;

namespace TerraAdmin
{
    /// <summary>
    /// Holds the layout state of one print run in its fields, so a single instance should not be
    /// used for two documents at the same time.
    /// </summary>
    public class PrintPachtverrechnung
    {
        /// <summary>
        /// Source of all persons, of the fields for each pair and of the lookups that turn a KG
        /// value into a name.
        /// </summary>
        private DatabaseManager dbManager;
        /// <summary>
        /// Printed centred after the tax text on the last statement page of every pair; null or
        /// empty leaves the block out.
        /// </summary>
        private string customMessage;
        // Variablen für Abstände und Positionen
        private double globalYPosition;
        /// <summary>
        /// Horizontal offset used as the left edge for most blocks and as the right offset for
        /// right-aligned ones. It is only ever reset to StartXPosition, so it stays at 50.
        /// </summary>
        private double globalXPosition;
        private double StartYPosition; // Startwert für die Y-Position
        private double StartXPosition; // Startwert für die X-Position
                                       // Variablen für Platzhalter
        private string yearText;
        /// <summary>
        /// transferDay and transferMonth are inserted unchecked into the introduction's transfer
        /// date, followed by the current year.
        /// </summary>
        private string transferDay;
        private string transferMonth;

        // Variablen für Schriftgrößen, Schriftart und Seitenumbruch
        private double fontSizeRegular = 12;
        /// <summary>
        /// The measuring calls in CreatePachtverrechnungPages use these same size fields, so
        /// changing a size here keeps the height estimates in step with the drawn text.
        /// </summary>
        private double fontSizeSmall = 8;
        private double fontSizeLarge = 14;
        private double fontSizeTitle = 20;
        private string fontFamily = "Arial";
        /// <summary>
        /// Hard caps on the number of table rows. The height estimate in
        /// CreatePachtverrechnungPages can lower the actual number.
        /// </summary>
        private int rowsPerFirstPage = 20; // Anzahl Zeilen auf der ersten Seite (mit Header)
        /// <summary>
        /// On a follow-up page the cursor is at least 140 before the table (20 start, 110 header,
        /// at least 10 after the title). That leaves at most (1056 - 140 - 50) / 25 = 34 rows, so
        /// the height estimate is the tighter limit at this page size.
        /// </summary>
        private int rowsPerOtherPages = 50; // Anzahl Zeilen auf den Folgeseiten (ohne Header)
        /// <summary>
        /// Subtracted from the page height in every fit check, both for table rows and for the
        /// closing sections.
        /// </summary>
        private double bottomMargin = 50; // Mindestabstand zum unteren Seitenrand
        /// <summary>
        /// A null selection, or an Id of 0, means that no filter is applied to that side.
        /// </summary>
        private ComboBoxItemData selectedPaechter;
        private ComboBoxItemData selectedVerpaechter;

        /// <summary>
        /// Only stores the settings; no database or file access happens until
        /// CreateAndPrintPachtverrechnung runs.
        /// </summary>
        public PrintPachtverrechnung(DatabaseManager dbManager, string customMessage, string yearText, string transferDay, string transferMonth, ComboBoxItemData selectedPaechter, ComboBoxItemData selectedVerpaechter)
        {
            this.dbManager = dbManager;
            this.customMessage = customMessage;
            this.yearText = yearText;
            this.transferDay = transferDay;
            this.transferMonth = transferMonth;
            this.StartYPosition = 20; // Setzen des Anfangs
            this.StartXPosition = 50; // Setzen des Anfangs
            this.selectedPaechter = selectedPaechter; // Setzen
            this.selectedVerpaechter = selectedVerpaechter;
        }

        /// <summary>
        /// Builds the whole document in memory first and only then opens the print dialog, so
        /// cancelling the dialog discards work that has already been done.
        /// </summary>
        public void CreateAndPrintPachtverrechnung(bool enableDuplex)
        {
            PrintFixedDocument(CreatePachtverrechnung(enableDuplex), enableDuplex);
        }

        /// <summary>
        /// Builds the statements of all selected pairs, for printing or for the preview. With
        /// enableDuplex every pair's block is padded to an even page count.
        /// </summary>
        public FixedDocument CreatePachtverrechnung(bool enableDuplex)
        {
            // FixedDocument erstellen
            var fixedDoc = new FixedDocument();

            // Filter anwenden
            bool filterPaechter = (selectedPaechter != null && selectedPaechter.Id != 0);
            // Each filter is applied inside the loops by comparing PersonenID with the selected
            // Id.
            bool filterVerpaechter = (selectedVerpaechter != null && selectedVerpaechter.Id != 0);

            // Abrufen aller Pächter und Verpächter
            var paechters = dbManager.GetAllPaechter();
            // Both lists are loaded once. Every combination then costs one GetFelderForCombination
            // query, so 10 Paechter and 20 Verpaechter give 200 queries unless a filter skips
            // them.
            var verpaechters = dbManager.GetAllVerpaechter();

            // Durchlaufen aller Kombinationen von Pächtern und Verpächtern
            foreach (var paechter in paechters)
            {
                // Filter für Pächter anwenden
                if (filterPaechter && paechter.PersonenID != selectedPaechter.Id)
                    continue;

                foreach (var verpaechter in verpaechters)
                {
                    // Filter für Verpächter anwenden
                    if (filterVerpaechter && verpaechter.PersonenID != selectedVerpaechter.Id)
                        continue;

                    // Felder zwischen den beiden Personen abrufen
                    var felder = dbManager.GetFelderForCombination(paechter.PersonenID, verpaechter.PersonenID);
                    // A pair without common fields produces no pages at all, not even a blank one.
                    if (felder.Count > 0)
                    {
                        // Each row is packed as "number;name;Bezeichnung;area;amount" and split
                        // again on ';' in AddTableToFixedPage, so a ';' in the number or
                        // Bezeichnung becomes a ',' to keep the columns in place.
                        var feldDatenStrings = felder.ConvertAll(feld =>
                        {
                            // One database lookup per field, even when several fields share the
                            // same KG value.
                            string gemeindeName = GetGemeindeNameByKG(feld.KG);
                            // The row amount is area times rate: 1.25 ha at a Betrag of 400 gives
                            // 500.00. Both numbers are formatted with two decimals in the current
                            // culture.
                            double betrag = feld.FlaecheInHa * feld.Betrag;
                            return $"{feld.GrundstueckNummer?.Replace(';', ',')};{gemeindeName};{feld.Bezeichnung?.Replace(';', ',')};{feld.FlaecheInHa:F2};{betrag:F2}";
                        });

                        // Seite(n) für dieses Paar hinzufügen
                        var pages = CreatePachtverrechnungPages(paechter, verpaechter, feldDatenStrings, enableDuplex);

                        // The pages come back complete, including continuation pages for the total
                        // row, texts and footer.
                        foreach (var page in pages)
                        {
                            fixedDoc.Pages.Add(page); // Hinzufügen der Seite
                        }

                        // Wenn enableDuplex aktiviert ist, sicherstellen, dass die Seitenanzahl gerade ist
                        if (enableDuplex && fixedDoc.Pages.Count % 2 != 0)
                        {
                            // The check uses the page count of the whole document, not of this
                            // pair alone, so each pair starts on a front side. For example, if a
                            // pair adds 3 pages to an empty document, a blank fourth page follows
                            // before the next pair.
                            var blankPage = CreateBlankPage();
                            fixedDoc.Pages.Add(blankPage);
                        }
                    }
                }
            }

            return fixedDoc;
        }

        // Neue Methode, um den Gemeindenamen anhand des KG-Nummer zu bekommen
        private string GetGemeindeNameByKG(string kgNummer)
        {
            // If no Katastralgemeinde matches, the raw kgNummer is printed in the KG column
            // instead of a name.
            var kg = dbManager.GetKatastralgemeindeByNummer(kgNummer);
            return kg != null ? kg.Name : kgNummer; // Falls der Name nicht gefunden wird, Zahl zurückgeben
        }

        // Methode zur Erstellung der Seiten für eine Pachtverrechnung
        private List<PageContent> CreatePachtverrechnungPages(Person paechter, Person verpaechter, List<string> feldDatenStrings, bool enableDuplex)
        {
            // Holds the table pages first; any continuation pages needed by the closing sections
            // are appended after the loop.
            var pages = new List<PageContent>();
            // The caller only passes lists with at least one row, which pages.Last() further down
            // relies on.
            int totalRows = feldDatenStrings.Count;
            int startRowIndex = 0;
            int pageIndex = 0;

            // Both totals are passed by ref to AddTableToFixedPage and grow across all table pages
            // of this pair.
            double totalFlaeche = 0;
            double totalBetrag = 0;

            // Aufteilung der Daten auf die Seiten
            while (startRowIndex < totalRows)
            {
                // Erstellen der Seite
                var fixedPage = new FixedPage
                {
                    Width = 816, // A4-Breite
                    Height = 1056, // A4-Höhe
                };

                // The cursor is reset for every table page; unlike CreateNewPage, this loop goes
                // on to add a title and a table to the page.
                globalYPosition = StartYPosition;
                globalXPosition = StartXPosition;

                // Fold marks come first on each page and do not move the cursor.
                AddFoldMarkers(fixedPage);

                // Seitenkopf hinzufügen
                AddHeaderToFixedPage(fixedPage, paechter, verpaechter);

                // Datum und Ort auf der ersten Seite hinzufügen
                if (pageIndex == 0)
                {
                    // The header leaves the cursor at 130, so the date is placed at 210 from the
                    // top. The cursor's own +20 is overwritten a few steps later by
                    // AddVerpaechterAddressToFixedPage.
                    AddDateAndPlaceToFixedPage(fixedPage, paechter.Ort, DateTime.Now);
                }

                // Only the first page gets the addresses, introduction and bank details; follow-up
                // pages repeat only the header and the title.
                if (pageIndex == 0)
                {
                    AddSenderAddressToFixedPage(fixedPage, paechter);
                    AddVerpaechterAddressToFixedPage(fixedPage, verpaechter);
                    AddTitleToFixedPage(fixedPage);

                    // Only ZahlartCode 1 selects the transfer text and the IBAN/BIC block; every
                    // other code prints the cash sentence.
                    bool isTransfer = verpaechter.ZahlartCode == 1;
                    // The year in the transfer date is the current year, not yearText.
                    string transferDate = $"{transferDay}.{transferMonth}.{DateTime.Now.Year}";
                    AddIntroductionToFixedPage(fixedPage, isTransfer, transferDate);

                    if (isTransfer)
                    {
                        AddIBANBICToFixedPage(fixedPage, verpaechter);
                    }

                }
                else
                {
                    // Wiederholung der Tabellenüberschrift auf den Folgeseiten
                    AddTitleToFixedPage(fixedPage);
                }

                // Fortsetzung der Tabelle
                double availableHeight = fixedPage.Height - globalYPosition - bottomMargin;
                // Table rows are laid out 20 high and the table header 25 high, so this 25-pixel
                // estimate leaves some spare room at the bottom.
                double estimatedRowHeight = 25; // Geschätzte Zeilenhöhe im Pixel
                // The first page has a lower row cap because its addresses and introduction take
                // much of the height.
                int maxRowsPerPage = pageIndex == 0 ? rowsPerFirstPage : rowsPerOtherPages;

                // Maximale Anzahl der Zeilen, die auf der Seite hinzugefügt werden können
                int possibleMaxRows = (int)(availableHeight / estimatedRowHeight);

                // Anzahl der Zeilen, die wir definitiv hinzufügen können
                int rowsToAdd = Math.Min(possibleMaxRows, maxRowsPerPage);

                // Nicht mehr Zeilen als noch vorhanden
                rowsToAdd = Math.Min(rowsToAdd, totalRows - startRowIndex);

                // Takes the next slice of rows in order, so the rows keep their database order
                // across pages.
                var pageData = feldDatenStrings.Skip(startRowIndex).Take(rowsToAdd).ToList();
                // Draws the table and adds its rows to the running totals; the cursor ends below
                // the table, and the following fit checks start from there.
                AddTableToFixedPage(fixedPage, pageData, ref totalFlaeche, ref totalBetrag);

                // Fügen Sie die Seite hinzu
                var pageContent = new PageContent();
                ((System.Windows.Markup.IAddChild)pageContent).AddChild(fixedPage);
                pages.Add(pageContent);

                // Aktualisieren Sie den Startindex und den Seitenindex
                startRowIndex += rowsToAdd;
                pageIndex++;
            }

            // Summenzeile hinzufügen
            FixedPage finalPage = pages.Last().Child;

            // Verwenden Sie die geschätzte Zeilenhöhe für die Summenzeile
            double totalRowHeight = CalculateTotalRowHeight();
            double spaceLeft = finalPage.Height - globalYPosition - bottomMargin;

            // If the total row does not fit, it moves alone onto a continuation page, and the
            // later sections are then measured against that page.
            if (spaceLeft >= totalRowHeight)
            {
                AddTotalRowToFixedPage(finalPage, totalFlaeche, totalBetrag);
                globalYPosition += totalRowHeight;
            }
            else
            {
                // Creates a continuation page that holds only fold marks and the header, which
                // leaves the cursor at 130.
                finalPage = CreateNewPage(paechter, verpaechter);
                pages.Add(new PageContent { Child = finalPage });
                AddTotalRowToFixedPage(finalPage, totalFlaeche, totalBetrag);
                globalYPosition += totalRowHeight;
            }

            // Steuerbefreiungstext hinzufügen
            string taxExemptionText = LoadText("TaxText", paechter.Kuerzel);
            if (!string.IsNullOrEmpty(taxExemptionText))
            {
                // Measured at the same width of 716 that the tax block is drawn with, so the
                // wrapped height matches the printed text.
                double textHeight = CalculateTextBlockHeight(taxExemptionText, fontSizeSmall, 716); // Schriftgröße 8 wie in AddTaxExemptionToFixedPage
                spaceLeft = finalPage.Height - globalYPosition - bottomMargin;

                if (spaceLeft >= textHeight)
                {
                    AddTaxExemptionToFixedPage(finalPage, taxExemptionText);
                    // AddTaxExemptionToFixedPage does not move the cursor, so the measured height
                    // is added here.
                    globalYPosition += textHeight;
                }
                else
                {
                    finalPage = CreateNewPage(paechter, verpaechter);
                    pages.Add(new PageContent { Child = finalPage });
                    AddTaxExemptionToFixedPage(finalPage, taxExemptionText);
                    globalYPosition += textHeight;
                }
            }

            // Benutzerdefinierte Nachricht hinzufügen
            if (!string.IsNullOrEmpty(customMessage))
            {
                // The message is drawn 15 pixels below the cursor; this measured height is what
                // gets added afterwards.
                double customMessageHeight = CalculateTextBlockHeight(customMessage, fontSizeRegular, 716); // Schriftgröße 12 wie in AddCustomMessageToFixedPage
                spaceLeft = finalPage.Height - globalYPosition - bottomMargin;

                if (spaceLeft >= customMessageHeight)
                {
                    AddCustomMessageToFixedPage(finalPage);
                    globalYPosition += customMessageHeight;
                }
                else
                {
                    finalPage = CreateNewPage(paechter, verpaechter);
                    pages.Add(new PageContent { Child = finalPage });
                    AddCustomMessageToFixedPage(finalPage);
                    globalYPosition += customMessageHeight;
                }
            }

            // Footer hinzufügen
            double footerHeight = CalculateFooterHeight(paechter);
            spaceLeft = finalPage.Height - globalYPosition - bottomMargin;

            if (spaceLeft >= footerHeight)
            {
                AddFooterToFixedPage(finalPage, paechter);
                globalYPosition += footerHeight;
            }
            else
            {
                // If the footer moves to a new page, the gratitude text and signature are kept
                // together on that page.
                finalPage = CreateNewPage(paechter, verpaechter);
                pages.Add(new PageContent { Child = finalPage });
                AddFooterToFixedPage(finalPage, paechter);
                globalYPosition += footerHeight;
            }

            // The list can end with several continuation pages when the table fills the last page.
            return pages;
        }

        /// <summary>
        /// Starts a continuation page with fold marks and the header only. The cursor is reset to
        /// StartYPosition, and the header always adds 110, which leaves it at 130.
        /// </summary>
        private FixedPage CreateNewPage(Person paechter, Person verpaechter)
        {
            var fixedPage = new FixedPage
            {
                Width = 816, // A4-Breite
                Height = 1056, // A4-Höhe
            };
            // Globale Positionen zurücksetzen
            globalYPosition = StartYPosition;
            globalXPosition = StartXPosition;

            // Falzmarken zur neuen Seite hinzufügen
            AddFoldMarkers(fixedPage);

            // Seitenkopf hinzufügen
            AddHeaderToFixedPage(fixedPage, paechter, verpaechter);

            return fixedPage;
        }

        /// <summary>
        /// Returns the wrapped height at the given width with unlimited height available, plus 5. A
        /// block of three lines that measures 42 pixels, for example, returns 47.
        /// </summary>
        private double CalculateTextBlockHeight(string text, double fontSize, double width)
        {
            var textBlock = new TextBlock
            {
                Text = text,
                FontSize = fontSize,
                FontFamily = new FontFamily(fontFamily),
                TextWrapping = TextWrapping.Wrap,
                Width = width
            };
            textBlock.Measure(new Size(width, double.PositiveInfinity));
            return textBlock.DesiredSize.Height + 5; // Füge einen kleinen Zeilenabstand hinzu
        }

        /// <summary>
        /// The gratitude text counts with its measured height and the signature with a flat 110,
        /// whatever the image's real size.
        /// </summary>
        private double CalculateFooterHeight(Person paechter)
        {
            double height = 0;

            // Dankestext
            string gratitudeText = LoadText("GratitudeText", paechter.Kuerzel);
            if (!string.IsNullOrEmpty(gratitudeText))
            {
                height += CalculateTextBlockHeight(gratitudeText, fontSizeRegular, 716);
            }

            // Signatur
            string personalDataPath = Path.Combine(Properties.Settings.Default.DataPath, "Personen", paechter.Kuerzel);
            string signatureImagePath = GetImagePath(personalDataPath, "signature");
            if (!string.IsNullOrEmpty(signatureImagePath) && File.Exists(signatureImagePath))
            {
                height += 110; // Höhe des Signaturbildes + etwas Abstand
            }

            return height;
        }

        /// <summary>
        /// Must stay in step with how far the caller moves the cursor after AddTotalRowToFixedPage,
        /// which adds this same value.
        /// </summary>
        private double CalculateTotalRowHeight()
        {
            // Höhe der Gesamt-Zeile
            return 25 + 5; // Reihenhöhe + Abstand
        }

        // Methode zum Drucken des FixedDocuments mit Duplex
        private void PrintFixedDocument(FixedDocument fixedDoc, bool enableDuplex)
        {
            // Portrait is set before the dialog opens; duplexing is written into the same
            // PrintTicket only after the user has confirmed.
            PrintDialog printDialog = new PrintDialog();
            printDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait; // Hochformat

            // When the user cancels, the method returns without printing and without any message.
            if (printDialog.ShowDialog() == true)
            {
                if (printDialog.PrintQueue != null)
                {
                    if (enableDuplex)
                    {
                        // TwoSidedLongEdge pairs with the blank pages inserted earlier, so each
                        // statement starts on a front side.
                        printDialog.PrintTicket.Duplexing = System.Printing.Duplexing.TwoSidedLongEdge;
                    }
                    else
                    {
                        printDialog.PrintTicket.Duplexing = System.Printing.Duplexing.OneSided; // Einseitig drucken
                    }

                    // The whole document goes out as one print job named "Pachtverrechnung".
                    printDialog.PrintDocument(fixedDoc.DocumentPaginator, "Pachtverrechnung");
                }
                else
                {
                    // Shown only when the dialog was confirmed but no queue is available.
                    MessageBox.Show("Es wurde kein Drucker ausgewählt.");
                }
            }
        }

        #region PrintMethoden
        // Methode zur Hinzufügung des Seitenkopfs mit Logo und Adresse
        private void AddHeaderToFixedPage(FixedPage page, Person paechter, Person verpaechter)
        {
            // The logo is looked up as "logo" in the Paechter's folder, trying the extensions in
            // the order GetImagePath defines.
            bool logoExists = false;
            string logoPath = GetImagePath(Path.Combine(Properties.Settings.Default.DataPath, "Personen", paechter.Kuerzel), "logo");
            if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
            {
                var logo = new System.Windows.Controls.Image
                {
                    Source = new BitmapImage(new Uri(logoPath, UriKind.RelativeOrAbsolute)),
                    Width = 300,
                    Height = 100,
                    Stretch = Stretch.Uniform,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 0, 20, 0)
                };
                // The logo is placed at the page start position: 50 from the left and 20 from the
                // top.
                FixedPage.SetLeft(logo, globalXPosition);
                FixedPage.SetTop(logo, globalYPosition);
                page.Children.Add(logo);
                // The cursor moves 110 whether or not a logo was found, so everything below the
                // header stays in the same place with or without a logo.
                globalYPosition += 110; // Etwas Abstand nach dem Logo
                logoExists = true;
            }

            if (!logoExists)
            {
                globalYPosition += 110; // Abstand bleibt auch wenn Logo fehlt
            }

            // Absender-Informationen rechts oben
            var senderAddress = new StringBuilder();
            senderAddress.AppendLine($"{paechter.Vorname} {paechter.Nachname}");
            senderAddress.AppendLine($"{paechter.Strasse}");
            senderAddress.AppendLine($"{paechter.Postleitzahl} {paechter.Ort}");
            if (!string.IsNullOrEmpty(paechter.Tel))
                senderAddress.AppendLine($"Telefon: {paechter.Tel}");
            if (!string.IsNullOrEmpty(paechter.EMail))
                senderAddress.AppendLine($"E-Mail: {paechter.EMail}");

            var senderBlock = new TextBlock
            {
                Text = senderAddress.ToString(),
                FontSize = fontSizeRegular, // Schriftgröße: Regulär
                FontFamily = new FontFamily(fontFamily),
                TextAlignment = TextAlignment.Right,
                Margin = new Thickness(0)
            };
            // Measured only to get the block's height; the block is not given a width, and 300 is
            // just the measuring constraint.
            senderBlock.Measure(new Size(300, double.PositiveInfinity));
            // The block is right-aligned 50 from the right edge and ends 10 above the cursor. With
            // the cursor at 130 and a measured height of 70, its top lands at 50.
            FixedPage.SetRight(senderBlock, globalXPosition);
            FixedPage.SetTop(senderBlock, globalYPosition - senderBlock.DesiredSize.Height - 10);
            page.Children.Add(senderBlock);
        }

        /// <summary>
        /// The date string uses the fixed pattern dd.MM.yyyy, whatever the current culture is.
        /// </summary>
        private void AddDateAndPlaceToFixedPage(FixedPage page, string ort, DateTime datum)
        {
            // Erstelle den Text für den Ort und das Datum
            var dateBlock = new TextBlock
            {
                Text = $"{ort}, am {datum:dd.MM.yyyy}",
                FontSize = fontSizeRegular, // Schriftgröße: Regulär
                FontFamily = new FontFamily(fontFamily),
                TextAlignment = TextAlignment.Right,
                Margin = new Thickness(0)
            };
            // Right-aligned with the same 50-pixel right offset as the sender block in the header.
            FixedPage.SetRight(dateBlock, globalXPosition);
            FixedPage.SetTop(dateBlock, globalYPosition + 80);
            page.Children.Add(dateBlock);

            // Etwas Platz nach dem Datum lassen
            globalYPosition += 20; // Abstand kann angepasst werden
        }

        // Methode zur Hinzufügung der Absenderadresse
        private void AddSenderAddressToFixedPage(FixedPage page, Person paechter)
        {
            // A one-line small sender line at fixed coordinates; it does not read or move the
            // cursor.
            var senderBlock = new TextBlock
            {
                Text = $"{paechter.Vorname} {paechter.Nachname}, {paechter.Strasse}, {paechter.Postleitzahl} {paechter.Ort}",
                FontSize = fontSizeSmall, // Schriftgröße: Klein
                FontFamily = new FontFamily(fontFamily),
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0),
                TextDecorations = TextDecorations.Underline // Unterstrichen
            };
            // Both address blocks share this left edge of 75.6, which is independent of
            // globalXPosition.
            double Left = 75.6;
            double Top = 200;

            FixedPage.SetLeft(senderBlock, Left); // Links ausrichten
            FixedPage.SetTop(senderBlock, Top); // Position unter dem Header
            page.Children.Add(senderBlock);
        }

        // Methode zur Hinzufügung der Verpächteradresse
        private void AddVerpaechterAddressToFixedPage(FixedPage page, Person verpaechter)
        {
            // The Anrede goes on its own line above the name.
            var verpaechterBlock = new TextBlock
            {
                Text = $"{verpaechter.Anrede}\n{verpaechter.Vorname} {verpaechter.Nachname}\n{verpaechter.Strasse}\n{verpaechter.Postleitzahl} {verpaechter.Ort}",
                FontFamily = new FontFamily(fontFamily),
                FontSize = fontSizeLarge, // Schriftgröße: Groß
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0)
            };

            double Left = 75.6;
            double Top = 225;

            FixedPage.SetLeft(verpaechterBlock, Left); // Links ausrichten
            FixedPage.SetTop(verpaechterBlock, Top);
            page.Children.Add(verpaechterBlock);

            // Höhe des verpaechterBlock berechnen
            verpaechterBlock.Measure(new Size(716, double.PositiveInfinity));

            // The cursor is set absolutely, replacing the earlier advances on this page. A block
            // measured at 70 pixels leaves it at 225 + 70 + 60 = 355, where the title starts.
            globalYPosition = Top + verpaechterBlock.DesiredSize.Height + 60;
        }

        // Titel hinzufügen
        private void AddTitleToFixedPage(FixedPage page)
        {
            // yearText appears only in the title; the transfer date uses the current year instead.
            var titleBlock = new TextBlock
            {
                Text = $"ABRECHNUNG: PACHT {yearText}",
                FontFamily = new FontFamily(fontFamily),
                FontSize = fontSizeTitle, // Schriftgröße: Titel
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0)
            };
            FixedPage.SetLeft(titleBlock, globalXPosition);
            FixedPage.SetTop(titleBlock, globalYPosition);
            page.Children.Add(titleBlock);

            // Höhe des Titels berechnen und globalYPosition aktualisieren
            titleBlock.Measure(new Size(716, double.PositiveInfinity));
            // The same title call is used on follow-up pages, where the cursor starts at 130 after
            // the header.
            globalYPosition += titleBlock.DesiredSize.Height + 10; // Abstand nach dem Titel
        }

        // Einleitungstext hinzufügen
        private void AddIntroductionToFixedPage(FixedPage page, bool isTransfer, string transferDate)
        {
            // The transfer sentence names the date; the cash sentence takes no date.
            string introductionText = isTransfer
                ? $"Der Ackerpacht wird am {transferDate} auf Ihr unten angeführtes Konto überwiesen."
                : "Der Ackerpacht wird bar bezahlt.";

            var introductionBlock = new TextBlock
            {
                Text = introductionText,
                FontSize = fontSizeRegular, // Schriftgröße: Regulär
                FontFamily = new FontFamily(fontFamily),
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0),
                TextWrapping = TextWrapping.Wrap,
                Width = 716
            };

            FixedPage.SetLeft(introductionBlock, globalXPosition);
            FixedPage.SetTop(introductionBlock, globalYPosition);
            page.Children.Add(introductionBlock);

            // Höhe des Einleitungstexts berechnen und globalYPosition aktualisieren
            introductionBlock.Measure(new Size(716, double.PositiveInfinity));
            double introductionHeight = introductionBlock.DesiredSize.Height;
            // The 10-pixel gap separates the introduction from the IBAN/BIC block or, for cash
            // payment, from the table.
            globalYPosition += introductionHeight + 10; // Extra Abstand nach dem Einleitungstext
        }

        // IBAN und BIC hinzufügen (falls erforderlich)
        private void AddIBANBICToFixedPage(FixedPage page, Person verpaechter)
        {
            // IBAN
            var ibanBlock = new TextBlock
            {
                Text = $"IBAN: {verpaechter.IBAN}",
                FontSize = fontSizeRegular, // Schriftgröße: Regulär
                FontFamily = new FontFamily(fontFamily),
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0)
            };
            FixedPage.SetLeft(ibanBlock, globalXPosition);
            FixedPage.SetTop(ibanBlock, globalYPosition);
            page.Children.Add(ibanBlock);
            // The cursor moves by the font size plus 5 instead of a measured height: 12 + 5 = 17
            // for IBAN, then 12 + 10 = 22 for BIC, 39 in all.
            globalYPosition += ibanBlock.FontSize + 5; // Abstand erhöht

            // BIC
            var bicBlock = new TextBlock
            {
                Text = $"BIC: {verpaechter.BIC}",
                FontSize = fontSizeRegular, // Schriftgröße: Regulär
                FontFamily = new FontFamily(fontFamily),
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0)
            };
            FixedPage.SetLeft(bicBlock, globalXPosition);
            FixedPage.SetTop(bicBlock, globalYPosition);
            page.Children.Add(bicBlock);
            globalYPosition += bicBlock.FontSize + 10; // Zusätzlicher Abstand nach IBAN/BIC
        }

        // Tabelle mit Feldern hinzufügen
        private void AddTableToFixedPage(FixedPage page, List<string> feldDatenStrings, ref double totalFlaeche, ref double totalBetrag)
        {
            // Each call builds its own Grid. The Auto columns size to the content of that page
            // only, and the Bezeichnung column takes the remaining width of 716.
            var table = new Grid
            {
                Width = 716
            };

            // Definition der Spalten
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // Grundstück-Nr.
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // KG
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }); // Bezeichnung
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // Fläche in ha
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // Betrag

            // Row 0 is the header, so row ends at the number of data rows plus one.
            int row = 0;

            // Tabelle: Header
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddTableCell(table, "Grundstk-Nr", row, 0, isHeader: true, alignment: TextAlignment.Left);
            AddTableCell(table, "KG", row, 1, isHeader: true, alignment: TextAlignment.Left);
            AddTableCell(table, "Bezeichnung", row, 2, isHeader: true, alignment: TextAlignment.Left);
            AddTableCell(table, "Fläche in ha", row, 3, isHeader: true, alignment: TextAlignment.Right);
            AddTableCell(table, "Betrag", row, 4, isHeader: true, alignment: TextAlignment.Right);
            row++;

            // The grid is positioned only after this step, so its top sits 25 below the cursor as
            // it was on entry.
            globalYPosition += 25; // Verschieben Sie globalYPosition nach der Header-Zeile, um Platz zu schaffen

            // Tabelle: Zeilen für Felder
            foreach (var feldData in feldDatenStrings)
            {
                // Data rows have a fixed height of 20, which is also the step used below to move
                // the cursor.
                table.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) }); // Höhe der Zeilen

                // Expects exactly five parts in the packing order of
                // CreateAndPrintPachtverrechnung; fewer parts would make the index access throw.
                var data = feldData.Split(';');

                // Hinzufügen der Tabellenzellen mit verbesserten Spaltenbreiten und Ausrichtungen
                AddTableCell(table, data[0], row, 0, isHeader: false, alignment: TextAlignment.Left); // Grundstück-Nr.
                AddTableCell(table, data[1], row, 1, isHeader: false, alignment: TextAlignment.Left); // KG
                AddTableCell(table, data[2], row, 2, isHeader: false, alignment: TextAlignment.Left); // Bezeichnung
                AddTableCell(table, data[3], row, 3, isHeader: false, alignment: TextAlignment.Right); // Fläche in ha
                AddTableCell(table, data[4], row, 4, isHeader: false, alignment: TextAlignment.Right); // Betrag

                // Gesamtsummen berechnen, wenn sie geparsed werden können
                if (double.TryParse(data[3], out double flaeche))
                    totalFlaeche += flaeche;
                if (double.TryParse(data[4], out double betrag))
                    totalBetrag += betrag;

                row++;
            }

            FixedPage.SetTop(table, globalYPosition);
            FixedPage.SetLeft(table, globalXPosition);
            page.Children.Add(table);

            // The count includes the header row, so the cursor ends 25 + (n + 1) × 20 + 20 below
            // its starting point. For n = 10 rows, that is 265.
            globalYPosition += row * 20; // Verschieben Sie globalYPosition unter die Tabelle
            globalYPosition += 20; // Zusätzlicher Abstand nach der Tabelle
        }

        // Neue Methode zur Hinzufügung der Summenzeile
        private void AddTotalRowToFixedPage(FixedPage page, double totalFlaeche, double totalBetrag)
        {
            // A separate Grid with the same column definitions; its Auto columns size to the total
            // row's own content.
            var table = new Grid
            {
                Width = 716
            };

            // Definition der Spalten analog zur Hauptausgabe-Table
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // Grundstück-Nr.
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // KG
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) }); // Bezeichnung
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // Fläche in ha
            table.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }); // Betrag

            int row = 0;
            table.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Summenzeile "Gesamt"
            AddTableCell(table, "Gesamt", row, 0, isHeader: true, alignment: TextAlignment.Left); // Wir nutzen isHeader für Fettschrift
            AddTableCell(table, "", row, 1, isHeader: false, alignment: TextAlignment.Left);
            AddTableCell(table, "", row, 2, isHeader: false, alignment: TextAlignment.Left);
            // The area total is formatted like the row values, but the amount total uses C2, which
            // adds the current culture's currency symbol.
            AddTableCell(table, totalFlaeche.ToString("F2"), row, 3, isHeader: true, alignment: TextAlignment.Right); // Fettschrift für Summen
            AddTableCell(table, totalBetrag.ToString("C2"), row, 4, isHeader: true, alignment: TextAlignment.Right); // Fettschrift für Summen

            // The cursor is left unchanged here; the caller adds CalculateTotalRowHeight
            // afterwards.
            FixedPage.SetTop(table, globalYPosition);
            FixedPage.SetLeft(table, globalXPosition);
            page.Children.Add(table);
        }

        // Methode zum Hinzufügen einer Linie im FixedDocument
        private void AddLineToFixedPage(FixedPage page, double x1, double y1, double x2, double y2)
        {
            // The line carries its own coordinates and is not positioned with SetLeft or SetTop,
            // so x1 to y2 are measured from the page origin.
            var line = new Line
            {
                X1 = x1,
                Y1 = y1,
                X2 = x2,
                Y2 = y2,
                Stroke = Brushes.Black,
                StrokeThickness = 1
            };
            page.Children.Add(line);
        }

        // Methode zur Hinzufügung einer Tabellenzelle
        private void AddTableCell(Grid table, string text, int row, int column, bool isHeader = false, TextAlignment alignment = TextAlignment.Left)
        {
            // Header cells, and cells given header styling, use the large bold font; all other
            // cells use the regular font.
            var textBlock = new TextBlock
            {
                Text = text,
                FontFamily = new FontFamily(fontFamily),
                FontSize = isHeader ? fontSizeLarge : fontSizeRegular, // Schriftgröße: Groß für Header, Regulär für andere Zeilen
                FontWeight = isHeader ? FontWeights.Bold : FontWeights.Normal,
                TextAlignment = alignment,
                Margin = new Thickness(5), // Margin wird innerhalb der Zelle angewendet
                VerticalAlignment = VerticalAlignment.Center // Vertikale Ausrichtung des Textes
            };

            // Umhülle den TextBlock in einen Border, um Trennlinien hinzuzufügen
            var border = new Border
            {
                Child = textBlock,
                BorderBrush = Brushes.Gray, // Setze die Farbe der Trennlinien
                BorderThickness = new Thickness(0, 0, 0, 1) // Fügt nur eine untere Trennlinie hinzu
            };

            Grid.SetRow(border, row);
            Grid.SetColumn(border, column);
            table.Children.Add(border);
        }

        // Methode zur Hinzufügung des Steuerbefreiungstexts
        private void AddTaxExemptionToFixedPage(FixedPage page, string taxExemptionText)
        {
            // Only puts the block on the page; the caller measured the height beforehand and moves
            // the cursor by it.
            if (!string.IsNullOrEmpty(taxExemptionText))
            {
                var taxBlock = new TextBlock
                {
                    Text = taxExemptionText,
                    FontSize = fontSizeSmall, // Schriftgröße: Klein
                    FontFamily = new FontFamily(fontFamily),
                    TextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    TextWrapping = TextWrapping.Wrap,
                    Width = 716
                };
                FixedPage.SetLeft(taxBlock, globalXPosition);
                FixedPage.SetTop(taxBlock, globalYPosition);
                page.Children.Add(taxBlock);
            }
        }

        // Methode zur Hinzufügung einer benutzerdefinierten Nachricht
        private void AddCustomMessageToFixedPage(FixedPage page)
        {
            // Reads the customMessage field instead of taking a parameter, so it prints the same
            // text on every statement.
            if (!string.IsNullOrEmpty(customMessage))
            {
                var messageBlock = new TextBlock
                {
                    Text = customMessage,
                    FontSize = fontSizeRegular, // Schriftgröße: Regulär
                    FontFamily = new FontFamily(fontFamily),
                    TextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    TextWrapping = TextWrapping.Wrap,
                    Width = 716
                };
                FixedPage.SetLeft(messageBlock, globalXPosition);
                FixedPage.SetTop(messageBlock, globalYPosition + 15);
                page.Children.Add(messageBlock);
            }
        }

        // Methode zum Hinzufügen der Fußzeile zur FixedPage
        private void AddFooterToFixedPage(FixedPage page, Person paechter)
        {
            // Dankestext hinzufügen
            string gratitudeText = LoadText("GratitudeText", paechter.Kuerzel);
            if (!string.IsNullOrEmpty(gratitudeText))
            {
                var gratitudeBlock = new TextBlock
                {
                    Text = gratitudeText,
                    FontSize = fontSizeRegular, // Schriftgröße: Regulär
                    FontFamily = new FontFamily(fontFamily),
                    TextAlignment = TextAlignment.Center,
                    Margin = new Thickness(0),
                    TextWrapping = TextWrapping.Wrap,
                    Width = 716
                };
                FixedPage.SetLeft(gratitudeBlock, globalXPosition);
                // The text is drawn 25 below the cursor, and the cursor then moves by the measured
                // height plus 30.
                FixedPage.SetTop(gratitudeBlock, globalYPosition + 25); // Zusätzlicher Optimal-Abstand
                page.Children.Add(gratitudeBlock);

                // Höhe des Dankestexts berechnen und globalYPosition aktualisieren
                gratitudeBlock.Measure(new Size(716, double.PositiveInfinity));
                double gratitudeHeight = gratitudeBlock.DesiredSize.Height;
                globalYPosition += gratitudeHeight + 30; // Abstand nach dem Dankestext
            }

            // Signatur hinzufügen
            string personalDataPath = Path.Combine(Properties.Settings.Default.DataPath, "Personen", paechter.Kuerzel);
            string signatureImagePath = GetImagePath(personalDataPath, "signature");
            // Uses the same lookup and existence check as CalculateFooterHeight, so the estimate
            // and the drawn footer agree on whether a signature is present.
            if (!string.IsNullOrEmpty(signatureImagePath) && File.Exists(signatureImagePath))
            {
                var signatureImage = new System.Windows.Controls.Image
                {
                    Source = new BitmapImage(new Uri(signatureImagePath, UriKind.RelativeOrAbsolute)),
                    Width = 200, // Breite kann angepasst werden
                    Stretch = Stretch.Uniform,
                    Margin = new Thickness(0)
                };

                // Berechne die horizontale Zentrierung der Signatur
                double leftPosition = (page.Width - signatureImage.Width) / 2;
                FixedPage.SetLeft(signatureImage, leftPosition);
                FixedPage.SetTop(signatureImage, globalYPosition + 10); // Zusätzlicher Abstand nach dem Dankestext
                page.Children.Add(signatureImage);

                globalYPosition += signatureImage.Height + 10; // Abstand nach der Signatur
            }
        }

        // Methode zum Laden eines Textes
        private string LoadText(string textType, string paechterKuerzel)
        {
            string templatesDefaultPath = Path.Combine(Properties.Settings.Default.DataPath, "Templates", $"{textType}.txt");
            string templatesPath = string.IsNullOrEmpty(paechterKuerzel)
                ? templatesDefaultPath
                : Path.Combine(Properties.Settings.Default.DataPath, "Personen", paechterKuerzel, $"{textType}.txt");

            if (File.Exists(templatesPath))
            {
                return File.ReadAllText(templatesPath);
            }
            else if (File.Exists(templatesDefaultPath))
            {
                return File.ReadAllText(templatesDefaultPath);
            }
            else
            {
                // The empty string is the "no text" signal; every caller checks for it with
                // IsNullOrEmpty.
                return string.Empty;
            }
        }

        // Methode zur Bestimmung des Bildpfads
        private string GetImagePath(string directoryPath, string imageName)
        {
            // The extensions are tried in this order, so a png wins over a jpg with the same name.
            string[] imageFormats = { ".png", ".jpg", ".jpeg", ".bmp" };
            foreach (var format in imageFormats)
            {
                string path = Path.Combine(directoryPath, imageName + format);
                if (File.Exists(path))
                    return path;
            }
            // Null means no image; callers also check File.Exists before loading.
            return null;
        }

        /// <summary>
        /// A page of the same size with no content at all, not even fold marks. It is used only to
        /// pad the document to an even page count for duplex printing.
        /// </summary>
        private PageContent CreateBlankPage()
        {
            var blankFixedPage = new FixedPage
            {
                Width = 816, // A4-Breite
                Height = 1056, // A4-Höhe
            };

            var pageContent = new PageContent();
            ((System.Windows.Markup.IAddChild)pageContent).AddChild(blankFixedPage);
            return pageContent;
        }

        // Methode zum Hinzufügen von Falzmarken
        private void AddFoldMarkers(FixedPage page)
        {
            // Falzmarken bei A4-Größe (816 x 1056 Pixel bei 96 dpi)

            // Horizontale Falzmarken auf der linken Seite
            AddLineToFixedPage(page, 20, 413, 25, 413);
            AddLineToFixedPage(page, 20, 827, 25, 827);

            // Horizontale Falzmarken auf der rechten Seite
            double pageWidth = page.Width; // Seitenbreite

            // Mirrors the left ticks at the same heights, 20 to 25 pixels in from the right edge,
            // which is taken from the page width.
            AddLineToFixedPage(page, pageWidth - 25, 413, pageWidth - 20, 413);
            AddLineToFixedPage(page, pageWidth - 25, 827, pageWidth - 20, 827);
        }

        #endregion
    }
}
