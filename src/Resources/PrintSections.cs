/*
 * Builds the parts of WPF flow documents for lease printouts as separate blocks that a caller
 * stacks into a FlowDocument in its own order. The parts are a letterhead, an address window, a
 * title, payment text, a parcel table, notes, contract terms and signature lines, plus an owner
 * summary table. Each builder returns a new Block or Table, so calls share nothing except the
 * static font settings. Those settings are read when a section is built, so the setters affect
 * only sections created afterwards. Parcel rows arrive as semicolon-separated strings and are
 * parsed and totalled here. The owner summary fetches each owner's fields from the database
 * manager, and contract terms are read from text files under the configured data path.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using TerraAdmin.Models;
using TerraAdmin.Properties;
using System.Windows.Xps.Serialization;
using System.IO.Packaging;
using System.Printing;
using System.Windows.Xps.Packaging;

namespace TerraAdmin.Resources
{
    /// <summary>
    /// All members are static, and the only state is the font fields below, which every document
    /// built in the process shares.
    /// </summary>
    public static class PrintSections
    {
        /// <summary>
        /// Most text sections use this family. The parcel table cells, the lessee info block and
        /// the owner list title ignore it and hard-code Arial.
        /// </summary>
        private static FontFamily defaultFontFamily = new FontFamily("Arial");
        /// <summary>
        /// Body text size in device-independent pixels; SetDefaultFont replaces it together with
        /// the family.
        /// </summary>
        private static double defaultFontSize = 16;
        /// <summary>
        /// Used only for the small underlined sender line in the address block and for the tax
        /// exemption note; no setter changes it.
        /// </summary>
        private static double returnAddressFontSize = 10;
        private static double headerFontSize = 14;  // Variable für Header-Schriftgröße
        /// <summary>
        /// Read by both the statement title and the contract heading, so SetTitleFont changes both.
        /// </summary>
        private static double titleFontSize = 20;   // Variable für Titel-Schriftgröße

        // Funktion zum Abrufen des Werts einer DynamicResource
        private static string GetDynamicResourceValue(string resourceKey)
        {
            // TryFindResource returns null when the key is not defined in the application
            // resources, and then the key text itself is returned. For example, an undefined
            // "PlatzhalterPachtwert" makes the contract placeholder the literal text
            // "PlatzhalterPachtwert". Resource values that are not strings become text through
            // ToString.
            return Application.Current.TryFindResource(resourceKey)?.ToString() ?? resourceKey;
        }

        // Funktion zum Setzen der Schriftart und Schriftgröße
        public static void SetDefaultFont(FontFamily fontFamily, double fontSize)
        {
            // Both fields are static, so the change applies to every section built afterwards
            // anywhere in the application. Blocks already built keep the family and size they were
            // created with.
            defaultFontFamily = fontFamily;
            defaultFontSize = fontSize;
        }

        public static void SetHeaderFont(double fontSize)
        {
            headerFontSize = fontSize;
        }

        public static void SetTitleFont(double fontSize)
        {
            titleFontSize = fontSize;
        }

        // Funktion zur Erstellung des vertikalen Sprungs
        public static BlockUIContainer CreateDynamicSpacer(bool isTransfer, int smallSpace, int bigSpace)
        {
            // Only the height differs between the two modes: CreateDynamicSpacer(true, 10, 40)
            // yields a 10-pixel gap and (false, 10, 40) a 40-pixel gap. The Border's fixed Height
            // is what gives the otherwise empty block its size.
            double spacerHeight = isTransfer ? smallSpace : bigSpace;
            return new BlockUIContainer()
            {
                Child = new Border
                {
                    Height = spacerHeight,
                    Background = Brushes.Transparent  // Optional: unsichtbarer Hintergrund
                }
            };
        }

        // Funktion zur Erstellung der Kopfzeile
        public static BlockUIContainer CreateHeaderSection(string logoPath, string paechterName, string paechterStrasse, string paechterOrt, string paechterPLZ, string telefon, string email)
        {
            // MinHeight keeps the panel at least as tall as the 100-pixel logo box, so the
            // bottom-aligned address lines up with the logo's lower edge even when it has few
            // lines.
            var headerSection = new DockPanel()
            {
                Margin = new Thickness(0, 0, 0, 20),
                MinHeight = 100  // Stellen Sie sicher, dass der DockPanel mindestens die Höhe des Logos hat
            };

            // Logo auf der linken Seite
            if (File.Exists(logoPath))
            {
                // The logo is optional, and a missing file leaves the header with the address
                // alone. Stretch.Uniform fits the picture inside the 300 by 100 box without
                // distortion, so one of the two dimensions may come out smaller.
                var logoImage = new Image()
                {
                    Source = new BitmapImage(new Uri(logoPath, UriKind.RelativeOrAbsolute)),
                    Width = 300,  // Anpassung der Breite
                    Height = 100,  // Anpassung der Höhe
                    Stretch = Stretch.Uniform,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Margin = new Thickness(0, 0, 20, 0)  // Abstand rechts vom Logo
                };
                // The dock side is set before the address is added because a DockPanel lays
                // children out in insertion order, so the logo claims the left edge first.
                DockPanel.SetDock(logoImage, Dock.Left);
                headerSection.Children.Add(logoImage);
            }

            // Pächter-Adresse auf der rechten Seite
            var address = new TextBlock()
            {
                Text = $"{paechterName}\n{paechterStrasse}\n{paechterPLZ} {paechterOrt}\nTelefon: {telefon}\nE-Mail: {email}",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Right,
                VerticalAlignment = VerticalAlignment.Bottom,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // As the last child, the address fills the remaining width, since a DockPanel fills
            // its last child by default. The Right dock therefore does nothing by itself, and the
            // right alignment settings are what push the text to the right edge.
            DockPanel.SetDock(address, Dock.Right);
            headerSection.Children.Add(address);

            return new BlockUIContainer(headerSection);
        }

        // Funktion zur Erstellung des Pächter- und Verpächter-Adressblocks
        public static Block CreateAddressSection(string paechterName, string paechterStrasse, string paechterOrt, string paechterPLZ,
                                                 string verpaechterAnrede, string verpaechterName, string verpaechterStrasse, string verpaechterOrt, string verpaechterPLZ,
                                                 DateTime datum)
        {
            // Two equal star columns split the width in half. Row 0 holds only the sender line.
            // Row 1 puts the recipient on the left and place and date on the right, so both start
            // at the same height.
            var addressSection = new Grid()
            {
                Margin = new Thickness(0, 0, 0, 20)
            };

            // Definieren der Spalten und Zeilen
            addressSection.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            addressSection.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            addressSection.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addressSection.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Pächter Adresse unterstrichen (erste Zeile)
            var paechterAddress = new TextBlock()
            {
                Text = $"{paechterName}, {paechterStrasse}, {paechterPLZ} {paechterOrt}",
                FontSize = returnAddressFontSize,
                FontFamily = defaultFontFamily,
                TextDecorations = TextDecorations.Underline,
                Margin = new Thickness(0, 0, 0, 20)
            };
            // Postcode is printed before town here and in the header, while the parameter list
            // takes town first, so callers must pass them in parameter order.
            addressSection.Children.Add(paechterAddress);
            Grid.SetColumn(paechterAddress, 0);
            Grid.SetRow(paechterAddress, 0);

            // Verpächter Anschrift am linken Rand ausrichten (zweite Zeile)
            var verpaechterAddress = new TextBlock()
            {
                Text = $"{verpaechterAnrede}\n{verpaechterName}\n{verpaechterStrasse}\n{verpaechterPLZ} {verpaechterOrt}",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                Margin = new Thickness(0, 30, 0, 20)
            };
            // Four lines, with the salutation on its own line above the name; the 30-pixel top
            // margin matches the date block beside it.
            addressSection.Children.Add(verpaechterAddress);
            Grid.SetColumn(verpaechterAddress, 0);
            Grid.SetRow(verpaechterAddress, 1);

            // Datum und Ort (zweite Zeile rechtsbündig)
            var dateOrt = new TextBlock()
            {
                Text = $"{paechterOrt}, am {datum.ToShortDateString()}",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Right,
                Margin = new Thickness(0, 30, 0, 20)
            };
            // ToShortDateString follows the current culture, so this date changes format with the
            // machine's regional settings, unlike the fixed pattern in the signature section. The
            // town shown is the lessee's.
            addressSection.Children.Add(dateOrt);
            Grid.SetColumn(dateOrt, 1);
            Grid.SetRow(dateOrt, 1);

            return new BlockUIContainer(addressSection);
        }

        // Funktion zur Erstellung des Titels
        public static BlockUIContainer CreateTitleSection(int year)
        {
            var titleSection = new StackPanel()
            {
                Margin = new Thickness(0, 20, 0, 20)
            };

            // The year number is appended as given to a fixed upper-case heading in the title
            // size, bold and left-aligned.
            titleSection.Children.Add(new TextBlock()
            {
                Text = $"ABRECHNUNG: PACHT {year}",
                FontSize = titleFontSize, // Setze die Schriftgröße für den Titel
                FontFamily = defaultFontFamily,
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0, 0, 0, 10)
            });

            return new BlockUIContainer(titleSection);
        }

        // Funktion zum Erstellen der Einleitung
        public static BlockUIContainer CreateIntroductionSection(bool isTransfer, string year)
        {
            var introSection = new StackPanel()
            {
                Margin = new Thickness(0, 0, 0, 20)
            };

            // The string passed as year appears right after "am" as the transfer date. In cash
            // mode it is not used at all.
            string text = isTransfer
                ? $"Der Ackerpacht wird am {year} auf Ihr unten angeführtes Konto überwiesen."
                : "Der Ackerpacht wird Bar bezahlt.";

            var textBlock = new TextBlock()
            {
                Text = text,
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Left,
                TextWrapping = TextWrapping.Wrap
            };
            introSection.Children.Add(textBlock);

            return new BlockUIContainer(introSection);
        }

        // Funktion für die IBAN/BIC-Anzeige
        public static BlockUIContainer CreateIBANBICSection(bool isTransfer, string iban, string bic)
        {
            // In cash mode an empty BlockUIContainer is returned instead of null, so the result
            // can always be added to the document without a check, and it shows nothing.
            if (!isTransfer)
                return new BlockUIContainer();  // Wenn Barzahlung, keine IBAN/BIC-Anzeige

            var ibanBicSection = new StackPanel()
            {
                Margin = new Thickness(0, 0, 0, 20)
            };

            // IBAN and BIC are printed exactly as passed, with no grouping or checking; the
            // 5-pixel bottom margin separates the two lines.
            var ibanText = new TextBlock()
            {
                Text = $"IBAN: {iban}",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0, 0, 0, 5)
            };
            ibanBicSection.Children.Add(ibanText);

            var bicText = new TextBlock()
            {
                Text = $"BIC: {bic}",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Left
            };
            ibanBicSection.Children.Add(bicText);

            return new BlockUIContainer(ibanBicSection);
        }



        // Funktion zur Erstellung der Tabelle
        public static Table CreateTableSection(List<string> feldDaten, int pageNumber, int rowsFirstPage, int rowsOtherPages)
        {
            // CellSpacing 0 lets the one-pixel top borders of the rule rows join into a continuous
            // line across all five columns.
            var table = new Table()
            {
                CellSpacing = 0,
                Margin = new Thickness(0, 10, 0, 10)
            };

            // The fixed widths total 580 pixels. The five columns must match the five cells built
            // per row, the two blanks plus three cells of the total row, and the ColumnSpan of 5
            // in CreateLineRow.
            table.Columns.Add(new TableColumn { Width = new GridLength(100) }); // Grundstk-Nr
            table.Columns.Add(new TableColumn { Width = new GridLength(100) }); // KG
            table.Columns.Add(new TableColumn { Width = new GridLength(180) }); // Bezeichnung
            table.Columns.Add(new TableColumn { Width = new GridLength(100) }); // Fläche in ha
            table.Columns.Add(new TableColumn { Width = new GridLength(100) }); // Betrag

            // Tabellenkopf
            table.RowGroups.Add(CreateHeaderGroup());

            // Data rows go into a group that is closed and replaced every rowsPerPage rows. The
            // totals accumulate across all groups, so the final Gesamt row covers the whole list.
            var group = new TableRowGroup();
            double gesamtFlaeche = 0;
            double gesamtBetrag = 0;

            int rowCount = 0; // Zählt die Zeilen auf der aktuellen Seite
            // With rowsFirstPage 10, rowsOtherPages 20 and pageNumber 1, rows 1 to 10 go into
            // the first group and the eleventh row opens a second group with a repeated header.
            // Every later group holds up to 20 rows. If pageNumber starts above 1, every group
            // uses rowsOtherPages.
            int rowsPerPage = pageNumber == 1 ? rowsFirstPage : rowsOtherPages; // Zeilen pro Seite: erste Seite bzw. Folgeseiten

            foreach (var eintrag in feldDaten)
            {
                // The rowCount != 0 test keeps the first entry from triggering a split. A split
                // happens only when another entry follows a full group, so a list that exactly
                // fills a group gets no empty trailing group.
                if (rowCount % rowsPerPage == 0 && rowCount != 0)  // Wenn die maximale Zeilenanzahl erreicht ist
                {
                    // Closing rule under the last row of the finished group, added before the
                    // group joins the table.
                    group.Rows.Add(CreateLineRow());  // Abschlusszeile am Ende der Tabelle
                    table.RowGroups.Add(group);
                    pageNumber++;
                    rowsPerPage = pageNumber == 1 ? rowsFirstPage : rowsOtherPages; // Zeilen pro Seite anpassen
                    // The header row for the new group is rebuilt and then copied with Clone,
                    // because the new row already belongs to its own row group and a TableRow can
                    // have only one parent. The rule after it matches the one CreateHeaderGroup
                    // places under the header.
                    group = new TableRowGroup();
                    // Kopfzeile und Strich auf die neue Seite übertragen
                    group.Rows.Add(Clone(CreateHeaderGroup().Rows[0]));
                    group.Rows.Add(CreateLineRow());
                    rowCount = 0;
                }

                // Each entry needs at least five semicolon-separated fields: parcel number, KG,
                // description, area in hectares and rent per hectare. Fewer fields throw an
                // IndexOutOfRangeException at the indexing below, and extra fields are ignored.
                var teile = eintrag.Split(';');
                var row = new TableRow();

                // Umrechnung von Fläche und Betrag in Zahlen
                double flaeche;
                double betrag;
                // TryParse uses the current culture, so under a decimal-comma culture "1,5" reads
                // as 1.5. A field that does not parse leaves the value at 0 instead of throwing.
                double.TryParse(teile[3], out flaeche);
                double.TryParse(teile[4], out betrag);

                // Berechnung des Betrags (Fläche * Pachtpreis)
                double berechneterBetrag = flaeche * betrag;



                // The area column prints the raw field text, while the amount column shows the
                // computed product in C2 currency format. For example, area "1,5" and price "200"
                // give 1.5 × 200 = 300, shown as 300,00 € under a German culture.
                row.Cells.Add(CreateTableCell(teile[0], isHeader: false, alignment: TextAlignment.Left));  // Grundstk-Nr links
                row.Cells.Add(CreateTableCell(teile[1], isHeader: false, alignment: TextAlignment.Left));  // KG links
                row.Cells.Add(CreateTableCell(teile[2], isHeader: false, alignment: TextAlignment.Left));  // Bezeichnung links
                row.Cells.Add(CreateTableCell(teile[3], isHeader: false, alignment: TextAlignment.Right)); // Fläche rechts
                row.Cells.Add(CreateTableCell(berechneterBetrag.ToString("C2"), isHeader: false, alignment: TextAlignment.Right)); // Berechneter Betrag rechts

                group.Rows.Add(row);

                // Gesamtwert für Fläche berechnen
                if (double.TryParse(teile[3].Trim(), out double flächeWert))
                {
                    // An area that fails to parse is left out of the total and only written to the
                    // console, so the printed sum can fall short of the rows with no visible sign.
                    gesamtFlaeche += flächeWert;
                }
                else
                {
                    Console.WriteLine("Fehler bei der Konvertierung der Fläche: " + teile[3]);
                }

                // Gesamtwert für Betrag berechnen (basierend auf Fläche * Pachtpreis)
                if (double.TryParse(teile[4].Trim(), out double betragWert))
                {
                    // The amount total adds the product computed above only when the price field
                    // parses, and a row whose area failed contributes 0. Continuing the example, a
                    // second row of 2 ha at 150 gives totals of 3.5 ha and 600.
                    gesamtBetrag += berechneterBetrag;  // Verwendung des berechneten Betrags
                }
                else
                {
                    Console.WriteLine("Fehler bei der Konvertierung des Betrags: " + teile[4]);
                }

                rowCount++;
            }

            // Abschlusszeilen
            group.Rows.Add(CreateLineRow());
            // The last group always ends with a rule and the Gesamt row, so an empty list still
            // prints the header followed by zero totals.
            group.Rows.Add(CreateTotalRow(gesamtFlaeche, gesamtBetrag));
            table.RowGroups.Add(group);

            return table;
        }

        // Gruppe der Kopfzeilen
        private static TableRowGroup CreateHeaderGroup()
        {
            // Header row plus rule as a separate group. CreateTableSection adds this group first
            // and later takes only Rows[0] from a new copy.
            var headerGroup = new TableRowGroup();
            var headerRow = new TableRow();
            headerRow.Cells.Add(CreateTableCell("Grundstk-Nr", isHeader: true, alignment: TextAlignment.Left));
            headerRow.Cells.Add(CreateTableCell("KG", isHeader: true, alignment: TextAlignment.Left));
            headerRow.Cells.Add(CreateTableCell("Bezeichnung", isHeader: true, alignment: TextAlignment.Left));
            headerRow.Cells.Add(CreateTableCell("Fläche in ha", isHeader: true, alignment: TextAlignment.Right));
            headerRow.Cells.Add(CreateTableCell("Betrag", isHeader: true, alignment: TextAlignment.Right));
            headerGroup.Rows.Add(headerRow);
            headerGroup.Rows.Add(CreateLineRow()); // Strich unter dem Header
            return headerGroup;
        }

        // Funktion zur Erstellung einer Zelle
        private static TableCell CreateTableCell(string text, bool isHeader = false, TextAlignment alignment = TextAlignment.Left)
        {
            // Header cells are 14 bold and data cells 12 normal, always in Arial regardless of
            // SetDefaultFont. A paragraph margin of 0 removes the automatic spacing so rows stay
            // tight.
            var cell = new TableCell(new Paragraph(new Run(text))
            {
                FontSize = isHeader ? 14 : 12,
                FontWeight = isHeader ? FontWeights.Bold : FontWeights.Normal,
                FontFamily = new FontFamily("Arial"),
                TextAlignment = alignment,
                Margin = new Thickness(0)
            });
            // The brush has no visible effect while the thickness is zero, so the only lines in
            // this table come from the separate rule rows.
            cell.BorderBrush = Brushes.Black;
            cell.BorderThickness = new Thickness(0, 0, 0, 0); // Rahmen der Zelle entfernen
            return cell;
        }

        // Funktion zur Erstellung einer Zeile unter der Kopfzeile der Tabelle
        private static TableRow CreateLineRow()
        {
            var row = new TableRow();
            // One cell that spans all five columns and has only a one-pixel top border draws a
            // horizontal rule across the full table; the row holds no text.
            var cell = new TableCell() { ColumnSpan = 5, BorderBrush = Brushes.Black, BorderThickness = new Thickness(0, 1, 0, 0) };
            row.Cells.Add(cell);
            return row;
        }

        // Funktion zur Erstellung der Zeile für die Abschlussdaten
        private static TableRow CreateTotalRow(double totalFlaeche, double totalBetrag)
        {
            // Two blank cells shift "Gesamt" into the description column, so the totals sit under
            // the area and amount columns. The area total uses F2, two decimals with no currency,
            // and the amount uses C2, both in bold header style. For example, 3.5 ha prints as
            // "3,50" under a German culture.
            return new TableRow
            {
                Cells =
        {
            new TableCell(), // Leere Zelle
            new TableCell(), // Leere Zelle
            CreateTableCell("Gesamt", isHeader: true, alignment: TextAlignment.Left),  // "Gesamt" links ausrichten
            CreateTableCell(totalFlaeche.ToString("F2"), isHeader: true, alignment: TextAlignment.Right), // Fläche rechtsbündig
            CreateTableCell(totalBetrag.ToString("C2"), isHeader: true, alignment: TextAlignment.Right) // Betrag rechtsbündig
        }
            };
        }

        // Clone-Funktion für TableRow
        private static TableRow Clone(this TableRow row)
        {
            // Each cell is rebuilt from its first block, which must be a Paragraph as
            // CreateTableCell produces, and only Run inlines are copied. Each run keeps its
            // effective font size, weight and family, which it inherits from the header paragraph.
            // Paragraph alignment and cell border carry over, while paragraph margin and other
            // settings fall back to defaults.
            var newRow = new TableRow();
            foreach (TableCell cell in row.Cells)
            {
                var newCell = new TableCell();
                var paragraph = new Paragraph();

                foreach (Inline inline in ((Paragraph)cell.Blocks.FirstBlock).Inlines)
                {
                    if (inline is Run run)
                    {
                        paragraph.Inlines.Add(new Run(run.Text)
                        {
                            FontSize = run.FontSize,
                            FontWeight = run.FontWeight,
                            FontFamily = run.FontFamily,
                        });
                    }
                }

                paragraph.TextAlignment = ((Paragraph)cell.Blocks.FirstBlock).TextAlignment;
                newCell.Blocks.Add(paragraph);
                newCell.BorderBrush = cell.BorderBrush;
                newCell.BorderThickness = cell.BorderThickness;
                newRow.Cells.Add(newCell);
            }
            return newRow;
        }

        /// <summary>
        /// Small centred note in the return-address size. Unlike most sections it sets no font
        /// family of its own.
        /// </summary>
        public static BlockUIContainer CreateTaxExemptionSection(string taxExemptionText)
        {
            return new BlockUIContainer(new TextBlock()
            {
                Text = taxExemptionText,
                FontSize = returnAddressFontSize,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 10)
            });
        }


        /// <summary>
        /// The text comes first, with the optional stamp below it, and a missing image file leaves
        /// only the text. The stamp is scaled to 100 pixels high, and its width follows the image's
        /// aspect ratio.
        /// </summary>
        public static BlockUIContainer CreateGratitudeAndStampSection(string gratitudeText, string imagePath)
        {
            var gratitudeSection = new StackPanel()
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 20, 0, 0)
            };

            var gratitudeTextBlock = new TextBlock()
            {
                Text = gratitudeText,
                FontSize = defaultFontSize,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 10)
            };
            gratitudeSection.Children.Add(gratitudeTextBlock);

            if (File.Exists(imagePath))
            {
                var stampImage = new Image()
                {
                    Source = new BitmapImage(new Uri(imagePath, UriKind.RelativeOrAbsolute)),
                    Height = 100, // Höhe des Bildes
                    Margin = new Thickness(0, 10, 0, 10),
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                gratitudeSection.Children.Add(stampImage);
            }

            return new BlockUIContainer(gratitudeSection);
        }


        /// <summary>
        /// Same centred layout as the tax note but in body text size, for free text supplied by the
        /// caller.
        /// </summary>
        public static BlockUIContainer CreateCustomMessageSection(string customMessage)
        {
            return new BlockUIContainer(new TextBlock()
            {
                Text = customMessage,
                FontSize = defaultFontSize,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 10, 0, 10)
            });
        }


        // Funktion für die Anzeige der Verpächter- und Pächter-Angaben nebeneinander
        public static BlockUIContainer CreateVerpaechterPaechterInfoSection(string verpaechterName, string verpaechterAddress, string paechterName, string paechterAddress)
        {
            // Lessor block on the left and lessee block on the right, kept apart by the left
            // block's 20-pixel right margin plus the lessee block's 150-pixel left margin. A
            // horizontal StackPanel does not wrap, so long lines make the row wider.
            var infoSection = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 60, 0, 20)
            };

            var verpaechterText = new TextBlock()
            {
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0, 0, 20, 0)
            };

            // "Verpächter" fettgedruckt und unterstrichen
            var verpaechterLabel = new Run("Verpächter\n\n")
            {
                FontWeight = FontWeights.Bold,
                TextDecorations = TextDecorations.Underline
            };

            // Verpächter-Informationen normalisiert
            var verpaechterInfo = new Run($"{verpaechterName}\n");
            // The address is inserted as given, so a multi-line address needs embedded line
            // breaks. The label's two line breaks leave a blank line before the name.
            var verpaechterAddressInfo = new Run(verpaechterAddress);

            verpaechterText.Inlines.Clear();
            // Only the label run carries bold and underline; the name and address runs take the
            // TextBlock's plain style.
            verpaechterText.Inlines.Add(verpaechterLabel);
            verpaechterText.Inlines.Add(verpaechterInfo);
            verpaechterText.Inlines.Add(verpaechterAddressInfo);

            var paechterText = new TextBlock()
            {
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(150, 0, 0, 0)
            };

            // "Pächter" fettgedruckt und unterstrichen
            var paechterLabel = new Run("Pächter\n\n")
            {
                FontWeight = FontWeights.Bold,
                TextDecorations = TextDecorations.Underline
            };

            // Pächter-Informationen normalisiert
            var paechterInfo = new Run($"{paechterName}\n");
            var paechterAddressInfo = new Run(paechterAddress);

            paechterText.Inlines.Clear();
            paechterText.Inlines.Add(paechterLabel);
            paechterText.Inlines.Add(paechterInfo);
            paechterText.Inlines.Add(paechterAddressInfo);

            infoSection.Children.Add(verpaechterText);
            infoSection.Children.Add(paechterText);

            return new BlockUIContainer(infoSection);
        }
        // Funktion zur Erstellung der Einleitung mit fettgedruckt und unterstrichen
        public static Paragraph CreateEinleitungSection()
        {
            // Contract heading in the title size, but with no font family set. Its 60-pixel top
            // margin separates it from whatever comes before it.
            return new Paragraph(new Run("Pachtvereinbarung"))
            {
                FontSize = titleFontSize, // Setze die Schriftgröße auf titleFontSize
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Left,
                TextDecorations = TextDecorations.Underline,
                Margin = new Thickness(0, 60, 0, 30) // Abstand nach unten für den Vertrag
            };
        }

        // Funktion zur Erstellung des statischen Texts "Pächter pachtet vom Verpächter nachfolgende Grundstücke:"
        public static Paragraph CreatePaechterVerpaechterText()
        {
            var paragraph = new Paragraph
            {
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                Margin = new Thickness(0, 0, 0, 20)
            };

            // The leading bullet matches the one CreatePachtbedingungenSection puts before each
            // condition line.
            paragraph.Inlines.Add(new Run("• Oa. Pächter pachtet vom Oa. Verpächter nachfolgende Grundstücke:"));

            return paragraph;
        }

        // Funktion zur Erstellung des eigentlichen Pachtvertrags (anpassbar an Variablen wie Pächtername, Verpächtername, Pachtwert, Datum)
        public static Section CreatePachtbedingungenSection(string paechterName, string verpaechterName, double pachtwert, DateTime aktuellesDatum, string verpaechterKuerzel)
        {
            var section = new Section();

            // Pachtvertrag mit individualisierten Parametern
            string vertragspfad = Path.Combine(Properties.Settings.Default.DataPath, "Personen", verpaechterKuerzel, "condition.txt");
            // Lines come from the owner's own condition.txt under
            // DataPath/Personen/<verpaechterKuerzel>, and from this default template when that
            // file does not exist. If the default is missing as well, ReadAllLines throws an IO
            // exception and no section is built.
            string defaultPfad = Path.Combine(Properties.Settings.Default.DataPath, "Templates", "default_condition.txt");


            string[] bedingungenZeilen;
            if (File.Exists(vertragspfad))
            {
                bedingungenZeilen = File.ReadAllLines(vertragspfad);
            }
            else
            {
                // Standardbedingungen verwenden, wenn keine individuellen Bedingungen vorhanden sind
                bedingungenZeilen = File.ReadAllLines(defaultPfad);
            }

            // Ersetze die DynamicResource-Schlüssel durch die tatsächlichen Werte
            string platzhalterPaechter = GetDynamicResourceValue("PlatzhalterPaechterName");
            // The placeholder texts come from the application resources, and the template lines
            // must contain exactly those strings to be filled in.
            string platzhalterVerpaechter = GetDynamicResourceValue("PlatzhalterVerpaechterName");
            string platzhalterPachtwert = GetDynamicResourceValue("PlatzhalterPachtwert");
            string platzhalterBeginndatum = GetDynamicResourceValue("PlatzhalterBeginndatum");

            // The start date uses the culture's short date format, and the rent value uses C2
            // currency format. pachtwert is inserted as one figure and is not multiplied by any
            // area.
            string beginndatumWert = aktuellesDatum.ToShortDateString();
            string pachtwertWert = pachtwert.ToString("C2");

            // Jede Zeile einzeln hinzufügen und Platzhalter durch tatsächliche Daten ersetzen
            foreach (var zeile in bedingungenZeilen)
            {
                // Blank and whitespace-only lines are dropped instead of becoming empty bullets,
                // so blank lines in the file only aid its readability.
                if (!string.IsNullOrWhiteSpace(zeile))
                {
                    // The replacements run one after another on the already changed line. Text
                    // inserted by an earlier replacement, such as a name that contains a later
                    // placeholder, is therefore replaced again.
                    string zeileMitWerten = zeile.Replace(platzhalterPaechter, paechterName)
                                                 .Replace(platzhalterVerpaechter, verpaechterName)
                                                 .Replace(platzhalterPachtwert, pachtwertWert)
                                                 .Replace(platzhalterBeginndatum, beginndatumWert);
                    // Each remaining line becomes its own bulleted paragraph in the default font,
                    // in file order.
                    var paragraph = new Paragraph(new Run("• " + zeileMitWerten))
                    {
                        FontFamily = defaultFontFamily,
                        FontSize = defaultFontSize
                    };

                    section.Blocks.Add(paragraph);
                }
            }

            return section;
        }

        // Funktion zur Erstellung von Ort, Datum und Unterschrift, justiert
        public static BlockUIContainer CreateOrtDatumUnterschriftSection(string ort, DateTime datum)
        {
            // The place and date line uses a fixed dd.MM.yyyy pattern regardless of culture. Its
            // two trailing line breaks add blank space above the signature row.
            var unterschriftSection = new StackPanel()
            {
                Margin = new Thickness(0, 20, 0, 20)
            };

            // Ort, Datum zentriert
            var ortDatumText = new TextBlock()
            {
                Text = $"{ort}, am {datum:dd.MM.yyyy}\n\n",
                FontSize = defaultFontSize, // Standardschriftgröße
                FontFamily = defaultFontFamily, // Standardschriftart
                TextAlignment = TextAlignment.Center // Zentriert
            };
            unterschriftSection.Children.Add(ortDatumText);

            // Unterschriftslinien und Labels
            var linienPanel = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center, // Zentriert
                Margin = new Thickness(0, 40, 0, 0) // Abstand nach oben durch Margin
            };

            // Each column is a 200-pixel underscore line above its centred label, lessor on the
            // left and lessee on the right. The left column's 100-pixel right margin is the only
            // gap between them.
            var linkeLinie = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Center, // Zentriert
                Margin = new Thickness(0, 0, 100, 0) // Abstand zwischen den Spalten
            };

            var rechteLinie = new StackPanel()
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Center // Zentriert
            };

            var verpaechterLinie = new TextBlock()
            {
                Text = "________________________",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Center,
                Width = 200
            };

            var verpaechterLabel = new TextBlock()
            {
                Text = "(Verpächter)",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Center,
                Width = 200
            };

            var paechterLinie = new TextBlock()
            {
                Text = "________________________",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Center,
                Width = 200
            };

            var paechterLabel = new TextBlock()
            {
                Text = "(Pächter)",
                FontSize = defaultFontSize,
                FontFamily = defaultFontFamily,
                TextAlignment = TextAlignment.Center,
                Width = 200
            };

            linkeLinie.Children.Add(verpaechterLinie);
            linkeLinie.Children.Add(verpaechterLabel);

            rechteLinie.Children.Add(paechterLinie);
            rechteLinie.Children.Add(paechterLabel);

            linienPanel.Children.Add(linkeLinie);
            linienPanel.Children.Add(rechteLinie);

            unterschriftSection.Children.Add(linienPanel);

            return new BlockUIContainer(unterschriftSection);
        }

        // Funktion zur Erstellung des Pächter-Infoblocks
        public static Section CreatePaechterInfoSection(string paechterName, string paechterAddress)
        {
            // The single block is wrapped in a Section, and its style is fixed at bold Arial 14
            // regardless of SetDefaultFont.
            var section = new Section();

            var infoSection = new StackPanel()
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 20)
            };

            var paechterInfo = new TextBlock()
            {
                Text = $"Pächter:\n{paechterName}\n{paechterAddress}",
                FontSize = 14,
                FontFamily = new FontFamily("Arial"),
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Left,
                Margin = new Thickness(0, 0, 0, 20)
            };
            infoSection.Children.Add(paechterInfo);

            section.Blocks.Add(new BlockUIContainer(infoSection));
            return section;
        }

        // Funktion zur Erstellung der Verpächterliste-Überschrift
        public static Section CreateVerpaechterListeTitleSection(string year)
        {
            var section = new Section();

            // Centred heading in a fixed bold Arial 16 that neither SetDefaultFont nor
            // SetTitleFont affects; the year string is appended as given.
            var titleSection = new TextBlock()
            {
                Text = $"Verpächterliste {year}",
                FontSize = 16,
                FontFamily = new FontFamily("Arial"),
                FontWeight = FontWeights.Bold,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(0, 20, 0, 20)
            };

            section.Blocks.Add(new BlockUIContainer(titleSection));
            return section;
        }

        // Funktion zur Erstellung der Verpächterliste-Tabelle
        public static Table CreateVerpaechterDataSection(List<VerpächterInfo> verpaechterList, DatabaseManager dbManager, int paechterId)
        {
            // Unlike the parcel table, this table repeats no header between groups and has no
            // separate rule rows; each cell draws its own bottom line.
            var table = new Table()
            {
                CellSpacing = 0,
                Margin = new Thickness(0, 10, 0, 10)
            };

            // Widths total 680 pixels, wider than the 580 of the parcel table.
            table.Columns.Add(new TableColumn { Width = new GridLength(190) }); // Verpächter
            table.Columns.Add(new TableColumn { Width = new GridLength(190) }); // Adresse
            table.Columns.Add(new TableColumn { Width = new GridLength(150) }); // Fläche
            table.Columns.Add(new TableColumn { Width = new GridLength(150) }); // Pachtbetrag

            // Tabellenkopf
            var headerRow = new TableRowGroup();
            var header = new TableRow();
            header.Cells.Add(CreateVerpaechterTableCell("Verpächter", isHeader: true, alignment: TextAlignment.Left));
            header.Cells.Add(CreateVerpaechterTableCell("Adresse", isHeader: true, alignment: TextAlignment.Left));
            header.Cells.Add(CreateVerpaechterTableCell("Fläche (ha)", isHeader: true, alignment: TextAlignment.Right));
            header.Cells.Add(CreateVerpaechterTableCell("Pachtbetrag (€)", isHeader: true, alignment: TextAlignment.Right));
            headerRow.Rows.Add(header);
            table.RowGroups.Add(headerRow);

            // Tabellendaten
            var dataRows = new TableRowGroup();
            // Each owner costs one database call for that owner's fields with the given tenant,
            // summed into area and into area times rent per hectare. For example, fields of 2 ha
            // at 300 and 1.5 ha at 200 give 3.50 ha and 900 in currency format. An owner with no
            // such fields still gets a row with zero totals, and an empty list leaves only the
            // header.
            foreach (var verpaechter in verpaechterList)
            {
                // The totals reset for every owner, so each row shows only that owner's fields
                // with this tenant.
                double totalFlaeche = 0;
                double totalBetrag = 0;

                foreach (var feld in dbManager.GetFelderForCombination(paechterId, verpaechter.PersonenID))
                {
                    totalFlaeche += feld.FlaecheInHa;
                    totalBetrag += feld.FlaecheInHa * feld.Betrag;
                }

                var row = new TableRow();
                row.Cells.Add(CreateVerpaechterTableCell(verpaechter.Name, isHeader: false, alignment: TextAlignment.Left));
                row.Cells.Add(CreateVerpaechterTableCell(verpaechter.Adresse, isHeader: false, alignment: TextAlignment.Left));
                row.Cells.Add(CreateVerpaechterTableCell(totalFlaeche.ToString("F2"), isHeader: false, alignment: TextAlignment.Right));
                row.Cells.Add(CreateVerpaechterTableCell(totalBetrag.ToString("C2"), isHeader: false, alignment: TextAlignment.Right));

                dataRows.Rows.Add(row);
            }
            table.RowGroups.Add(dataRows);

            return table;
        }

        // Funktion zur Erstellung der Zelle
        private static TableCell CreateVerpaechterTableCell(string text, bool isHeader = false, TextAlignment alignment = TextAlignment.Left)
        {
            // Same styling as CreateTableCell, except that it follows defaultFontFamily, draws a
            // one-pixel line under every cell and pads the text by 10 pixels on all sides.
            var cell = new TableCell(new Paragraph(new Run(text))
            {
                FontSize = isHeader ? 14 : 12,
                FontWeight = isHeader ? FontWeights.Bold : FontWeights.Normal,
                FontFamily = defaultFontFamily,
                TextAlignment = alignment,
                Margin = new Thickness(0)
            });
            cell.BorderBrush = Brushes.Black;
            cell.BorderThickness = new Thickness(0, 0, 0, 1); // Linie unter der Zelle
            cell.Padding = new Thickness(10); // Abstand zwischen Text und Rand der Zelle
            return cell;
        }
    }
}
