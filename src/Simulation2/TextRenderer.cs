/*
 * Converts text into dot-matrix patterns and draws those patterns as dot sprites into shared
 * render targets. A pattern is a string of columns separated by '.', and each column holds one
 * cell per dot row, 19 rows in all. HyphenateText chooses a font and spacing until the rendered
 * text fits a column width. RenderText builds that text from glyph patterns that GetGlyph loads
 * lazily from data files, and PadColumns and PadRows centre the result. RenderGlyphRow and
 * RenderStripTexture draw into one of four reusable targets picked by width, and
 * CopyTargetToTexture shrinks a target into a standalone strip texture. LoadTextures must run
 * before any drawing.
 */
namespace Simulation2 {
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Resources;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Holds one sprite batch and seven render targets that every draw call reuses, so a returned
    /// target stays valid only until the next draw call in the same width tier.
    /// </summary>
    internal class TextRenderer {
        /// <summary>
        /// Each dot is 8 pixels. The target widths 1120, 880, 680 and 224 hold 140, 110, 85 and 28
        /// columns, and the height 153 is 19 rows × 8 + 1. The strip targets are 512, 256 and 128
        /// by 64 and are created with mipmaps.
        /// </summary>
        public TextRenderer(ContentManager contentManager, GraphicsDeviceManager graphicsManager, bool createMipmaps) {
            this.graphics = graphicsManager;
            this.content = contentManager;
            this.useMipmaps = createMipmaps;
            this.spriteBatch = new SpriteBatch(graphicsManager.GraphicsDevice);
            this.targetLarge = new RenderTarget2D(graphicsManager.GraphicsDevice, 0x460, 0x99, false, SurfaceFormat.Color, DepthFormat.None);
            this.targetMedium = new RenderTarget2D(graphicsManager.GraphicsDevice, 880, 0x99, false, SurfaceFormat.Color, DepthFormat.None);
            this.targetSmall = new RenderTarget2D(graphicsManager.GraphicsDevice, 680, 0x99, false, SurfaceFormat.Color, DepthFormat.None);
            this.targetTiny = new RenderTarget2D(graphicsManager.GraphicsDevice, 0xe0, 0x99, false, SurfaceFormat.Color, DepthFormat.None);
            this.stripLarge = new RenderTarget2D(graphicsManager.GraphicsDevice, 0x200, 0x40, true, SurfaceFormat.Color, DepthFormat.None);
            this.stripMedium = new RenderTarget2D(graphicsManager.GraphicsDevice, 0x100, 0x40, true, SurfaceFormat.Color, DepthFormat.None);
            this.stripSmall = new RenderTarget2D(graphicsManager.GraphicsDevice, 0x80, 0x40, true, SurfaceFormat.Color, DepthFormat.None);
            // The height matches the 153-pixel targets; RenderGlyphRow overwrites the width on
            // each call.
            this.backgroundRect = new Rectangle(0, 0, 0xe1, 0x99);
            // The width starts at 0 and CopyTargetToTexture sets it before each draw.
            this.stripRect = new Rectangle(0, 0, 0, 0x40);
        }

        /// <summary>
        /// Loads the five dot sprites and the depth-off state that RenderGlyphRow,
        /// RenderStripTexture and CopyTargetToTexture rely on, so call this before any of them.
        /// </summary>
        public void LoadTextures() {
            this.dotOffTexture = this.content.Load<Texture2D>(StringTable.aCu());
            this.dotOnTexture = this.content.Load<Texture2D>(StringTable.aCV());
            this.dotDimTexture = this.content.Load<Texture2D>(StringTable.aCv());
            this.dotLitTexture = this.content.Load<Texture2D>(StringTable.aCW());
            this.dotShadowTexture = this.content.Load<Texture2D>(StringTable.aCw());
            this.noDepthState = new DepthStencilState();
            this.noDepthState.DepthBufferEnable = false;
            this.highlightColor = new Color(190, 0xee, 0x17);
        }

        /// <summary>
        /// Returns a pattern for text that fits width columns, 19 rows tall, with an optional
        /// 28-column prefix block in front. Strings that start with '@' name a stored glyph. Other
        /// text is re-rendered with smaller fonts and tighter spacing until it fits, and as a last
        /// step it is split into two stacked lines.
        /// </summary>
        public string HyphenateText(string prefix, string text, ushort width, bool inverted, string fontOverride = "", string lineFontOverride = "") {
            string result = StringTable.Text48();
            string prefixBlock = StringTable.Text48();
            string font = StringTable.Text181();
            string lineFont = StringTable.Text48();
            // The shared builder applies six substitutions to the incoming text and is cleared
            // afterwards, so the next call starts empty.
            this.builder.Append(text);
            this.builder.Replace(StringTable.aCX(), StringTable.mp());
            this.builder.Replace(StringTable.aCx(), StringTable.NZ());
            this.builder.Replace(StringTable.aCY(), StringTable.Text138());
            this.builder.Replace(StringTable.aCy(), StringTable.Text249());
            this.builder.Replace(StringTable.aCZ(), StringTable.Text342());
            this.builder.Replace(StringTable.aCz(), StringTable.Ri());
            text = this.builder.ToString();
            this.builder.Clear();
            // When both text and prefix equal the Text48 string, the result is width copies of one
            // 19-cell filler column, built from Text94 cells when inverted and from Text404 cells
            // otherwise.
            if ((text == StringTable.Text48()) && (prefix == StringTable.Text48())) {
                for (ushort i = 0; i < 0x13; i = (ushort)(i + 1)) {
                    if (inverted) {
                        prefixBlock = prefixBlock + StringTable.Text94();
                        continue;
                    }
                    prefixBlock = prefixBlock + StringTable.Text404();
                }
                for (ushort i = 0; i < width; i = (ushort)(i + 1)) {
                    if (result != StringTable.Text48()) {
                        result = result + StringTable.NZ();
                    }
                    result = result + prefixBlock;
                }
                return result;
            }
            if (text != StringTable.Text48()) {
                // A leading '@' marks a stored glyph name. The glyph is looked up under the acA
                // string plus the name and is not rendered from characters.
                if (text[0] == '@') {
                    text = text.Replace(StringTable.Ri(), string.Empty);
                    // The prefix is dropped for a 4-character name, for a prefix equal to Text404,
                    // or when width is 32 or less. Otherwise the prefix takes 28 columns from the
                    // width.
                    if ((text.Count<char>() == 4) || (prefix == StringTable.Text404()) || (width <= 0x20)) {
                        prefix = StringTable.Text48();
                    }
                    else if (prefix != StringTable.Text48()) {
                        width = (ushort)(width - 0x1c);
                        if (prefix.Count<char>() == 3) {
                            prefixBlock = this.RenderText(prefix, StringTable.Text187(), 1, false);
                        }
                        else {
                            prefixBlock = this.RenderText(prefix, StringTable.mQ(), 2, false);
                        }
                        // Whatever its rendered width, the prefix block is padded or trimmed to
                        // exactly 28 columns.
                        prefixBlock = this.PadColumns(prefixBlock, 0x1c, false, false);
                    }
                    result = StringTable.acA() + text;
                    result = this.GetGlyph(result, prefix, false);
                    // Narrow glyphs (32 columns or less) are centred with blank columns. Wider
                    // ones are stretched by repeating their outer columns.
                    if (width <= 0x20) {
                        result = this.PadColumns(result, width, false, false);
                    }
                    else {
                        result = this.PadColumns(result, width, true, false);
                    }
                    // In this branch the prefix block is joined to the glyph with the NZ
                    // separator. The result is not passed through PadRows.
                    if (prefixBlock != StringTable.Text48()) {
                        result = prefixBlock + StringTable.NZ() + result;
                    }
                    return result;
                }
            }
            // A prefix block is built only when width is above 90 or below 40. For example, width
            // 120 leaves 92 columns for the text after the 28-column block.
            if ((prefix != StringTable.Text48()) && (prefix != StringTable.Text404()) && ((width > 90) || (width < 40))) {
                width = (ushort)(width - 0x1c);
                // The ZP prefix uses the stored aca glyph. Three-character prefixes use font
                // Text187 at spacing 1, and the rest use mQ at spacing 2.
                if (prefix == StringTable.ZP()) {
                    prefixBlock = this.GetGlyph(StringTable.aca(), prefix, false);
                }
                else if (prefix.Count<char>() == 3) {
                    prefixBlock = this.RenderText(prefix, StringTable.Text187(), 1, inverted);
                }
                else {
                    prefixBlock = this.RenderText(prefix, StringTable.mQ(), 2, inverted);
                }
                prefixBlock = this.PadColumns(prefixBlock, 0x1c, false, inverted);
            }
            // A single part means one line, which goes through the fitting loop. Two or more
            // '|'-separated parts skip the loop and go straight to two-line layout.
            string[] parts = text.Split(new char[] { '|' });
            if (parts.Count<string>() == 1) {
                // If any character of the acB string occurs in the text, the starting font is set
                // to Text181.
                for (int k = 0; k < StringTable.acB().Count<char>(); k++) {
                    for (int i = 0; i < text.Count<char>(); i++) {
                        if (text[i] == StringTable.acB()[k]) {
                            font = StringTable.Text181();
                            break;
                        }
                    }
                }
                bool searching = true;
                int columns = 0;
                ushort spacing = 3;
                // An override font replaces the starting font. Only the vt font then starts at
                // spacing 2 instead of 3.
                if (fontOverride != StringTable.Text48()) {
                    font = fontOverride;
                    if (font == StringTable.vt()) {
                        spacing = 2;
                    }
                }
                // Each pass renders and measures the text and stops once it fits. Otherwise it
                // lowers the spacing or moves to the next font in the order mQ, Text181, Text183,
                // vt, ZH, Zh, resetting spacing to 2 on each font change.
                while (searching) {
                    result = this.RenderText(text, font, spacing, inverted);
                    columns = this.CountColumns(result);
                    if (columns <= width) {
                        searching = false;
                        continue;
                    }
                    // mQ tightens from spacing 4 to 2 before falling back. Starting at spacing 3
                    // it switches straight to Text181 at spacing 2.
                    if (font == StringTable.mQ()) {
                        if (spacing == 4) {
                            spacing = 2;
                        }
                        else {
                            font = StringTable.Text181();
                            spacing = 2;
                        }
                        continue;
                    }
                    if (font == StringTable.Text181()) {
                        if (spacing == 3) {
                            spacing = 2;
                        }
                        else {
                            font = StringTable.Text183();
                            spacing = 2;
                        }
                        continue;
                    }
                    if (font == StringTable.Text183()) {
                        if (spacing == 3) {
                            spacing = 2;
                        }
                        else {
                            font = StringTable.vt();
                            spacing = 2;
                        }
                        continue;
                    }
                    // vt is the only font that steps through three spacings, 3 to 2 to 1, before
                    // moving to ZH.
                    if (font == StringTable.vt()) {
                        if (spacing == 3) {
                            spacing = 2;
                        }
                        else if (spacing == 2) {
                            spacing = 1;
                        }
                        else {
                            font = StringTable.ZH();
                            spacing = 2;
                        }
                        continue;
                    }
                    if (font == StringTable.ZH()) {
                        if (spacing == 2) {
                            spacing = 1;
                        }
                        else {
                            font = StringTable.Zh();
                            spacing = 2;
                        }
                        continue;
                    }
                    // Zh is the last font. After spacing 1 still fails, the text is split into two
                    // lines, and the loop ends whether or not the new lines fit.
                    if (font == StringTable.Zh()) {
                        if (spacing == 2) {
                            spacing = 1;
                        }
                        else {
                            font = StringTable.Zh();
                            lineFont = StringTable.ZI();
                            spacing = 2;
                            // With commas, the first comma-separated segment becomes line one and
                            // the remaining segments, trimmed, become the second line.
                            string[] words = text.Split(new char[] { ',' });
                            if (words.Count<string>() > 1) {
                                lineFont = StringTable.Zh();
                                text = words[0].Trim() + StringTable.acb() + words[1].Trim();
                                for (int i = 2; i < words.Count<string>(); i++) {
                                    text = text + StringTable.Mn() + words[i].Trim();
                                }
                                // If line one is narrower than width in ZH at spacing 2, ZH
                                // becomes the top-line font; otherwise the top line stays in Zh.
                                result = this.RenderText(words[0], StringTable.ZH(), 2, inverted);
                                columns = this.CountColumns(result);
                                if (columns < width) {
                                    font = StringTable.ZH();
                                }
                            }
                            else {
                                lineFont = StringTable.ZI();
                                words = text.Split(new char[] { ' ' });
                                // Math.Round rounds halves to even. With 3 words, 1.5 becomes 2,
                                // so 2 words go on top. With 5 words, 2.5 becomes 2, so 2 words go
                                // on top and 3 below.
                                int half = (int)Math.Round((double)(((float)words.Count<string>()) / 2f));
                                text = words[0] + StringTable.rO();
                                for (int i = 1; i < half; i++) {
                                    text = text + words[i] + StringTable.rO();
                                }
                                text = text.Trim() + StringTable.Text342();
                                for (int i = half; i < words.Count<string>(); i++) {
                                    if (i == (words.Count<string>() - 1)) {
                                        text = text + words[i];
                                        continue;
                                    }
                                    text = text + words[i] + StringTable.rO();
                                }
                                // Only the first '|'-separated piece is measured here, using the
                                // same ZH test as the comma case.
                                words = text.Split(new char[] { '|' });
                                result = this.RenderText(words[0], StringTable.ZH(), 2, inverted);
                                columns = this.CountColumns(result);
                                if (columns < width) {
                                    font = StringTable.ZH();
                                }
                            }
                            searching = false;
                        }
                    }
                }
            }
            else {
                // With explicit lines, the first part decides between ZH and Zh the same way, and
                // the second line uses ZI.
                font = StringTable.Zh();
                result = this.RenderText(parts[0], StringTable.ZH(), 2, inverted);
                int columns = this.CountColumns(result);
                if (columns < width) {
                    font = StringTable.ZH();
                }

                lineFont = StringTable.ZI();
            }
            // A non-Text48 lineFont means two-line layout. Both overrides are applied last, so
            // they win over any font the fitting steps chose.
            if (lineFont != StringTable.Text48()) {
                if (fontOverride != StringTable.Text48()) {
                    font = fontOverride;
                }
                if (lineFontOverride != StringTable.Text48()) {
                    lineFont = lineFontOverride;
                }
                string[] lines = text.Split(new char[] { '|' });
                string firstLine = StringTable.Text48();
                // The top line is set at spacing 1 for widths up to 90 and at spacing 2 above
                // that.
                if (width <= 90) {
                    firstLine = this.RenderText(lines[0], font, 1, inverted);
                }
                else {
                    firstLine = this.RenderText(lines[0], font, 2, inverted);
                }
                // An empty second line becomes width blank columns as tall as the top line, so
                // CombineRows still has a bottom part.
                if (lines[1] == StringTable.Text48()) {
                    string blank = this.BlankColumn(firstLine, inverted);
                    result = StringTable.Text48();
                    for (int i = 0; i < width; i = i + 1) {
                        if (result != StringTable.Text48()) {
                            result = result + StringTable.NZ();
                        }
                        result = result + blank;
                    }
                }
                else if (lineFont == StringTable.ZI()) {
                    result = this.RenderText(lines[1], lineFont, 1, inverted);
                }
                else {
                    result = this.RenderText(lines[1], lineFont, 2, inverted);
                }
                result = this.CombineRows(firstLine, result, width, inverted, inverted);
            }

            // Finishing pads or trims to exactly width columns and centres vertically in 19 rows.
            // Any prefix block is then prepended.
            result = this.PadColumns(result, width, false, inverted);
            result = this.PadRows(result, 0x13, inverted);
            return (prefixBlock + result);
        }

        /// <summary>
        /// Stacks two patterns into one. Each output column is the top column, one separator cell
        /// and then the bottom column. For example, a 7-row top and an 11-row bottom give 7 + 1 +
        /// 11 = 19 rows. Both are first padded to width, which keeps the indexing in range.
        /// </summary>
        private string CombineRows(string top, string bottom, ushort width, bool invertTop = false, bool invertBottom = false) {
            top = this.PadColumns(top, width, false, invertTop);
            bottom = this.PadColumns(bottom, width, false, invertBottom);
            string[] topColumns = top.Split(new char[] { '.' });
            string[] bottomColumns = bottom.Split(new char[] { '.' });
            top = StringTable.Text48();
            for (ushort i = 0; i < width; i = (ushort)(i + 1)) {
                if (top != StringTable.Text48()) {
                    top = top + StringTable.NZ();
                }
                top = top + topColumns[i];
                top = top + (invertTop ? StringTable.Text94() : StringTable.Text404());
                top = top + bottomColumns[i];
            }
            return top;
        }

        /// <summary>
        /// Forces a pattern to exactly width columns. It centres the pattern with blank columns, or
        /// with copies of its edge columns when repeatEdges is set, and trims both sides when the
        /// pattern is too wide.
        /// </summary>
        private string PadColumns(string pattern, ushort width, bool repeatEdges, bool inverted) {
            int missing = width - this.CountColumns(pattern);
            if (missing > 1) {
                string[] columns = pattern.Split(new char[] { '.' });
                string blank = this.BlankColumn(pattern, inverted);
                // For example, 10 columns padded to 15 leaves 5 missing. Half is 2, so 2 columns
                // go on each side and the odd one goes on the left: 3 left and 2 right.
                ushort half = (ushort)(((float)missing) / 2f);
                for (ushort i = 0; i < half; i = (ushort)(i + 1)) {
                    if (repeatEdges) {
                        pattern = columns[0] + StringTable.NZ() + pattern;
                    }
                    else {
                        pattern = blank + StringTable.NZ() + pattern;
                    }
                    missing--;
                }
                for (ushort i = 0; i < half; i = (ushort)(i + 1)) {
                    if (repeatEdges) {
                        pattern = pattern + StringTable.NZ() + columns[columns.Count<string>() - 1];
                    }
                    else {
                        pattern = pattern + StringTable.NZ() + blank;
                    }
                    missing--;
                }
                if (missing == 1) {
                    if (repeatEdges) {
                        pattern = columns[0] + StringTable.NZ() + pattern;
                    }
                    else {
                        pattern = blank + StringTable.NZ() + pattern;
                    }
                }
            }
            else if (missing == 1) {
                string[] columns = pattern.Split(new char[] { '.' });
                string blank = this.BlankColumn(pattern, inverted);
                if (repeatEdges) {
                    pattern = columns[0] + StringTable.NZ() + pattern;
                }
                else {
                    pattern = blank + StringTable.NZ() + pattern;
                }
            }
            else if (missing < 0) {
                string[] columns = pattern.Split(new char[] { '.' });
                ushort cutLeft = (ushort)(((float)Math.Abs(missing)) / 2f);
                ushort cutRight = (ushort)(Math.Abs(missing) - cutLeft);
                pattern = StringTable.Text48();
                for (ushort i = cutLeft; i < (columns.Count<string>() - cutRight); i = (ushort)(i + 1)) {
                    if (pattern != StringTable.Text48()) {
                        pattern = pattern + StringTable.NZ();
                    }
                    pattern = pattern + columns[i];
                }
            }
            return pattern;
        }

        /// <summary>
        /// Centres every column vertically to height cells. For example, 16 rows padded to 19
        /// leaves 3 missing: 1 cell below and 2 above, with the odd cell on top. Taller patterns
        /// are returned unchanged.
        /// </summary>
        private string PadRows(string pattern, ushort height, bool inverted) {
            int missing = height - this.CountRows(pattern);
            if (missing > 0) {
                string[] columns = pattern.Split(new char[] { '.' });
                ushort half = (ushort)(((float)missing) / 2f);
                string top = StringTable.Text48();
                string bottom = StringTable.Text48();
                pattern = StringTable.Text48();
                for (ushort i = 0; i < half; i = (ushort)(i + 1)) {
                    top = top + (inverted ? StringTable.Text94() : StringTable.Text404());
                    bottom = bottom + (inverted ? StringTable.Text94() : StringTable.Text404());
                    missing -= 2;
                }
                if (missing == 1) {
                    top = top + (inverted ? StringTable.Text94() : StringTable.Text404());
                }
                // Every column gets the same top and bottom cells, so the columns stay aligned.
                for (ushort i = 0; i < columns.Count<string>(); i = (ushort)(i + 1)) {
                    if (pattern != StringTable.Text48()) {
                        pattern = pattern + StringTable.NZ();
                    }
                    pattern = (pattern + top) + columns[i];
                    pattern = pattern + bottom;
                }
            }
            return pattern;
        }

        /// <summary>
        /// Returns the stored pattern for a glyph key, matched case-insensitively. An unknown key
        /// throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private string GetGlyph(string key, string prefix, bool convert) {
            if ((glyphs == null) || !glyphs.Any<KeyValuePair<string, string>>()) {
                // The cache is static and shared by all instances. It is loaded once from the
                // matching files, and loaded again while it is empty. The key is the lower-cased
                // file name without its extension, and two names that differ only in case make
                // ToDictionary throw.
                glyphs = Directory.GetFiles(Path.Combine(dataFolder, StringTable.Yl()), StringTable.acC()).ToDictionary<string, string, string>(file => Path.GetFileNameWithoutExtension(file).ToLower(), File.ReadAllText);
            }
            // Conversion rebuilds each column cell by cell. A '0' becomes a Text94 cell and any
            // other character becomes a Text404 cell. The row count comes from the first column.
            if (convert) {
                string[] columns = glyphs[key.ToLower()].Split(new char[] { '.' });
                string result = StringTable.Text48();
                int rows = columns[0].Count<char>();
                foreach (string column in columns) {
                    if (result != StringTable.Text48()) {
                        result = result + StringTable.NZ();
                    }
                    for (int i = 0; i < rows; i++) {
                        if (column[i] == '0') {
                            result = result + StringTable.Text94();
                        }
                        else {
                            result = result + StringTable.Text404();
                        }
                    }
                }
                return result;
            }
            return glyphs[key.ToLower()];
        }

        /// <summary>
        /// Returns one column of filler cells, as tall as the first column of the pattern, using
        /// Text94 when inverted and Text404 otherwise.
        /// </summary>
        private string BlankColumn(string pattern, bool inverted) {
            string result = StringTable.Text48();
            for (ushort i = 0; i < this.CountRows(pattern); i = (ushort)(i + 1)) {
                if (inverted) {
                    result = result + StringTable.Text94();
                }
                else {
                    result = result + StringTable.Text404();
                }
            }
            return result;
        }

        /// <summary>
        /// Joins glyph patterns left to right with spacing blank columns between glyphs. The
        /// inverted flag is passed to GetGlyph as its convert flag, so inverted text has its cells
        /// remapped.
        /// </summary>
        private string RenderText(string text, string font, ushort spacing, bool inverted) {
            string result = StringTable.Text48();
            string blank = StringTable.Text48();
            bool addSpacing = true;
            string chars = text;
            for (int i = 0; i < chars.Length; i++) {
                char c = chars[i];
                // A space adds 2 × spacing + 1 blank columns; at spacing 2 that is 5. The blank
                // column is built once from the current result and reused for every gap.
                if (c == ' ') {
                    for (ushort j = 0; j < ((spacing * 2) + 1); j = (ushort)(j + 1)) {
                        if (blank == StringTable.Text48()) {
                            blank = this.BlankColumn(result, inverted);
                        }
                        result = (result + StringTable.NZ()) + blank;
                    }
                    // After a space the next glyph gets no extra spacing columns, because the
                    // space already supplied the gap. That glyph re-enables spacing.
                    addSpacing = false;
                }
                else {
                    if (result != StringTable.Text48()) {
                        if (addSpacing) {
                            for (ushort j = 0; j < spacing; j = (ushort)(j + 1)) {
                                if (blank == StringTable.Text48()) {
                                    blank = this.BlankColumn(result, inverted);
                                }
                                result = (result + StringTable.NZ()) + blank;
                            }
                        }
                        else {
                            addSpacing = true;
                        }
                        result = result + StringTable.NZ();
                    }
                    // Comma, period, slash and hyphen use fixed suffixes after the font name
                    // because they are not looked up as characters.
                    if (c == ',') {
                        result = result + this.GetGlyph(font + StringTable.VD(), text, inverted);
                    }
                    else if (c == '.') {
                        result = result + this.GetGlyph(font + StringTable.VC(), text, inverted);
                    }
                    else if (c == '/') {
                        result = result + this.GetGlyph(font + StringTable.Vc(), text, inverted);
                    }
                    else if (c == '-') {
                        result = result + this.GetGlyph(font + StringTable.Vd(), text, inverted);
                    }
                    else {
                        string accent = StringTable.Text48();
                        string caseSuffix = StringTable.Text48();
                        char ch = c;
                        // An accented letter is replaced by its base letter from the matching
                        // position in acD or acE, and an accent suffix is added. Matching uses the
                        // lower-cased character.
                        for (int j = 0; j < StringTable.acc().Count<char>(); j++) {
                            if (char.ToLower(c) == StringTable.acc()[j]) {
                                accent = StringTable.Text94();
                                ch = StringTable.acD()[j];
                                break;
                            }
                        }
                        if (accent == StringTable.Text48()) {
                            for (int k = 0; k < StringTable.acd().Count<char>(); k++) {
                                if (char.ToLower(c) == StringTable.acd()[k]) {
                                    accent = StringTable.GetString529();
                                    ch = StringTable.acE()[k];
                                    break;
                                }
                            }
                        }
                        // Characters found in ace are remapped. Fonts mQ, Text187 and Text181 use
                        // acF. Other fonts use acf and add the Text184 case suffix. This check
                        // uses the original character and overrides any base letter found above.
                        for (int l = 0; l < StringTable.ace().Count<char>(); l++) {
                            if (c == StringTable.ace()[l]) {
                                if (((font == StringTable.mQ()) || (font == StringTable.Text187())) || (font == StringTable.Text181())) {
                                    ch = StringTable.acF()[l];
                                }
                                else {
                                    caseSuffix = StringTable.Text184();
                                    ch = StringTable.acf()[l];
                                }
                                break;
                            }
                        }
                        // The glyph key is the font, then the character, then the case suffix,
                        // then the accent suffix.
                        result = result + this.GetGlyph((font + ch.ToString()) + caseSuffix + accent, text, inverted);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Counts the '.'-separated columns in a pattern.
        /// </summary>
        private int CountColumns(string pattern) {
            string[] columns = pattern.Split(new char[] { '.' });
            return columns.Count<string>();
        }

        /// <summary>
        /// The row count is taken from the first column only, on the assumption that all columns
        /// have equal height.
        /// </summary>
        private int CountRows(string pattern) {
            string[] columns = pattern.Split(new char[] { '.' });
            return columns[0].Count<char>();
        }

        /// <summary>
        /// Returns true as soon as any character of the acB string occurs in text.
        /// </summary>
        private bool ContainsSpecialChars(string text) {
            string specials = StringTable.acB();
            for (int i = 0; i < specials.Length; i++) {
                char item = specials[i];
                if (text.Contains(item)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Centres a non-inverted pattern in a width by height box using blank cells, trimming
        /// columns if it is too wide.
        /// </summary>
        public string FormatWithPadding(string pattern, ushort width, ushort height) {

            pattern = this.PadColumns(pattern, width, false, false);

            pattern = this.PadRows(pattern, height, false);

            return pattern;
        }

        /// <summary>
        /// Draws a pattern as 8-pixel dots starting at column, 19 dots per column, into the target
        /// for its width. The target itself is returned, so its contents change on the next draw in
        /// the same tier.
        /// </summary>
        public RenderTarget2D RenderGlyphRow(Texture2D background, bool drawUnlit, Color mainColor, Color prefixColor, Color unlitColor, ushort mode, ushort column, ushort width, string pattern, bool singleColor) {
            string[] columns = pattern.Split(new char[] { '.' });
            // Width 140 or more uses the 1120-pixel target, 110 to 139 the 880-pixel one, and 80
            // to 109 the 680-pixel one. Anything below 80 uses the 224-pixel target.
            if (width >= 140) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetLarge });
            }
            else if (width >= 110) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetMedium });
            }
            else if (width >= 80) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetSmall });
            }
            else {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetTiny });
            }
            this.graphics.GraphicsDevice.DepthStencilState = this.noDepthState;
            this.graphics.GraphicsDevice.Clear(Color.Transparent);
            this.spriteBatch.Begin();
            // Only modes 0 and 1 draw the background, stretched to width × 8 + 1 pixels. For
            // example, 28 columns give 225 pixels.
            if ((mode <= 1) && (background != null)) {
                this.backgroundRect.Width = (width * 8) + 1;
                this.spriteBatch.Draw(background, this.backgroundRect, Color.White);
            }
            // Dots start one pixel down. The shadow sprite sits 6 pixels right and one pixel
            // higher than the dot it belongs to.
            Vector2 vector = new Vector2((float)(column * 8), 1f);
            Vector2 shadowPosition = new Vector2((float)((column * 8) + 6), 0f);
            foreach (string str in columns) {
                // The mode-0 tint starts at 30% white, opaque, for the top row of every column.
                this.dotColor = Color.White * 0.3f;
                this.dotColor.A = 0xff;
                // Every column must hold at least 19 cells, or indexing throws.
                for (ushort i = 0; i < 0x13; i = (ushort)(i + 1)) {
                    if (str[i] == '0') {
                        if (mode == 0) {
                            this.spriteBatch.Draw(this.dotOffTexture, vector, this.dotColor);
                        }
                        else if (mode <= 1) {
                            this.spriteBatch.Draw(this.dotOffTexture, vector, Color.Black);
                            this.spriteBatch.Draw(this.dotShadowTexture, shadowPosition, Color.White);
                        }
                        else if (mode == 3) {
                            // In mode 3, unlit dots are drawn only in the first 28 columns, the
                            // prefix area, and only when drawUnlit is set and singleColor is not.
                            // Elsewhere unlit dots stay transparent.
                            if ((column < 0x1c) && !singleColor && drawUnlit) {
                                this.spriteBatch.Draw(this.dotLitTexture, vector, unlitColor);
                            }
                        }
                    }
                    else {
                        if (mode == 0) {
                            this.spriteBatch.Draw(this.dotOnTexture, vector, this.dotColor);
                        }
                        else if (mode == 1) {
                            this.spriteBatch.Draw(this.dotOnTexture, vector, Color.Wheat);
                        }
                        else if (mode == 2) {
                            this.spriteBatch.Draw(this.dotLitTexture, vector, mainColor);
                        }
                        else if (mode == 3) {
                            // Lit dots inside the first 28 absolute columns take prefixColor
                            // unless singleColor is set.
                            if ((column < 0x1c) && !singleColor) {
                                this.spriteBatch.Draw(this.dotLitTexture, vector, prefixColor);
                            }
                            else {
                                this.spriteBatch.Draw(this.dotLitTexture, vector, mainColor);
                            }
                        }
                    }
                    vector.Y += 8f;
                    shadowPosition.Y += 8f;
                    // Each row brightens the tint by 6%, from about 0.3 × 1.06^18 ≈ 86% at the
                    // bottom row. Alpha is reset to opaque after every multiply.
                    this.dotColor *= 1.06f;
                    this.dotColor.A = 0xff;
                }
                // column advances with each drawn column, so the prefix test compares absolute
                // positions and not positions inside the pattern.
                column = (ushort)(column + 1);
                vector.X += 8f;
                vector.Y = 1f;
                shadowPosition.X += 8f;
                shadowPosition.Y = 0f;
            }
            this.spriteBatch.End();
            // Unbinding returns drawing to the back buffer before the target is handed out.
            this.graphics.GraphicsDevice.SetRenderTargets(null);
            if (width >= 140) {
                return this.targetLarge;
            }
            if (width >= 110) {
                return this.targetMedium;
            }
            if (width >= 80) {
                return this.targetSmall;
            }
            return this.targetTiny;
        }

        /// <summary>
        /// Draws a width by 19 grid of plain dots into the shared target for that width and returns
        /// the target. The tiers match RenderGlyphRow.
        /// </summary>
        public Texture2D RenderStripTexture(ushort width, ushort mode) {
            if (width >= 140) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetLarge });
            }
            else if (width >= 110) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetMedium });
            }
            else if (width >= 80) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetSmall });
            }
            else {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.targetTiny });
            }
            // Color(0, 0, 0) is fully opaque, so this clear fills the target with black.
            Color transparent = new Color(0, 0, 0);
            this.graphics.GraphicsDevice.DepthStencilState = new DepthStencilState { DepthBufferEnable = true };
            this.graphics.GraphicsDevice.Clear(transparent);
            this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            Vector2 position = new Vector2(0f, 1f);
            Vector2 shadowPosition = new Vector2(6f, 0f);
            for (ushort i = 0; i < width; i = (ushort)(i + 1)) {
                for (ushort j = 0; j < 0x13; j = (ushort)(j + 1)) {
                    // Modes 0 and 1 use the off sprite, modes 2 and 3 the dim sprite, and only
                    // mode 1 adds shadows. Any higher mode leaves the grid empty.
                    if (mode < 2) {
                        this.spriteBatch.Draw(this.dotOffTexture, position, Color.White);
                    }
                    else if (mode == 2 || mode == 3) {
                        this.spriteBatch.Draw(this.dotDimTexture, position, Color.White);
                    }
                    if (mode == 1) {
                        this.spriteBatch.Draw(this.dotShadowTexture, shadowPosition, Color.White);
                    }
                    position.Y += 8f;
                    shadowPosition.Y += 8f;
                }
                position.X += 8f;
                position.Y = 1f;
                shadowPosition.X += 8f;
                shadowPosition.Y = 0f;
            }
            this.spriteBatch.End();
            this.graphics.GraphicsDevice.SetRenderTargets(null);
            if (width >= 140) {
                return this.targetLarge;
            }
            if (width >= 110) {
                return this.targetMedium;
            }
            if (width >= 80) {
                return this.targetSmall;
            }
            return this.targetTiny;
        }

        /// <summary>
        /// Shrinks a rendered target into a strip and returns a new Texture2D holding a copy of its
        /// pixels, so the result stays intact when the strip targets are reused.
        /// </summary>
        public Texture2D CopyTargetToTexture(Texture2D source, ushort width) {
            if (width >= 110) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.stripLarge });
            }
            else if (width >= 80) {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.stripMedium });
            }
            else {
                this.graphics.GraphicsDevice.SetRenderTargets(new RenderTargetBinding[] { this.stripSmall });
            }
            this.graphics.GraphicsDevice.DepthStencilState = new DepthStencilState { DepthBufferEnable = true };
            this.graphics.GraphicsDevice.Clear(Color.Transparent);
            this.spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // Width 110 or more uses the 512-pixel strip, 80 to 109 the 256-pixel strip, and
            // anything else the 128-pixel strip. Both the large and medium targets therefore land
            // in the 512 strip.
            if (width >= 110) {
                this.stripRect.Width = 0x200;
            }
            else if (width >= 80) {
                this.stripRect.Width = 0x100;
            }
            else {
                this.stripRect.Width = 0x80;
            }
            // The whole source is scaled into the 64-pixel-high strip. For example, 1120 by 153
            // becomes 512 by 64.
            this.spriteBatch.Draw(source, this.stripRect, Color.White);
            this.spriteBatch.End();
            this.graphics.GraphicsDevice.SetRenderTargets(null);
            try {
                if (width >= 110) {
                    Texture2D textured = new Texture2D(this.graphics.GraphicsDevice, 0x200, 0x40);
                    // Array sizes equal the strip's pixel count: 512 × 64 = 32768, 256 × 64 =
                    // 16384 and 128 × 64 = 8192.
                    Color[] data = new Color[0x8000];
                    this.stripLarge.GetData<Color>(data);
                    textured.SetData<Color>(data);
                    // With mipmaps enabled, the copied texture is replaced by the one GeometryUtil
                    // returns.
                    if (this.useMipmaps) {
                        textured = GeometryUtil.RenderToMipmappedTexture(ref this.spriteBatch, this.graphics.GraphicsDevice, textured);
                    }
                    return textured;
                }
                if (width >= 80) {
                    Texture2D mediumTexture = new Texture2D(this.graphics.GraphicsDevice, 0x100, 0x40);
                    Color[] mediumData = new Color[0x4000];
                    this.stripMedium.GetData<Color>(mediumData);
                    mediumTexture.SetData<Color>(mediumData);
                    if (this.useMipmaps) {
                        mediumTexture = GeometryUtil.RenderToMipmappedTexture(ref this.spriteBatch, this.graphics.GraphicsDevice, mediumTexture);
                    }
                    return mediumTexture;
                }
                Texture2D smallTexture = new Texture2D(this.graphics.GraphicsDevice, 0x80, 0x40);
                Color[] smallData = new Color[0x2000];
                this.stripSmall.GetData<Color>(smallData);
                smallTexture.SetData<Color>(smallData);
                if (this.useMipmaps) {
                    smallTexture = GeometryUtil.RenderToMipmappedTexture(ref this.spriteBatch, this.graphics.GraphicsDevice, smallTexture);
                }
                return smallTexture;
            }
            catch {
                if (width >= 110) {
                    Texture2D largeTexture = new Texture2D(this.graphics.GraphicsDevice, 0x200, 0x40);
                    Color[] largeData = new Color[0x8000];
                    this.stripLarge.GetData<Color>(largeData);
                    largeTexture.SetData<Color>(largeData);
                    return largeTexture;
                }
                if (width >= 80) {
                    Texture2D mediumTexture = new Texture2D(this.graphics.GraphicsDevice, 0x100, 0x40);
                    Color[] mediumData = new Color[0x4000];
                    this.stripMedium.GetData<Color>(mediumData);
                    mediumTexture.SetData<Color>(mediumData);
                    return mediumTexture;
                }
                Texture2D smallTexture = new Texture2D(this.graphics.GraphicsDevice, 0x80, 0x40);
                Color[] smallData = new Color[0x2000];
                this.stripSmall.GetData<Color>(smallData);
                smallTexture.SetData<Color>(smallData);
                return smallTexture;
            }
        }

        public void ReleaseResources() {
        }

        private ContentManager content;
        private GraphicsDeviceManager graphics;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Disables depth testing for RenderGlyphRow. It is created in LoadTextures.
        /// </summary>
        private DepthStencilState noDepthState;
        private Color highlightColor;

        /// <summary>
        /// Per-row tint state for mode 0, reset at the start of each column.
        /// </summary>
        private Color dotColor;
        /// <summary>
        /// Four tiers of 153-pixel-high drawing targets, shared by RenderGlyphRow and
        /// RenderStripTexture.
        /// </summary>
        private RenderTarget2D targetLarge;
        private RenderTarget2D targetMedium;
        private RenderTarget2D targetSmall;
        private RenderTarget2D targetTiny;
        /// <summary>
        /// 64-pixel-high downscale targets used only by CopyTargetToTexture.
        /// </summary>
        private RenderTarget2D stripLarge;
        private RenderTarget2D stripMedium;
        private RenderTarget2D stripSmall;
        private Texture2D dotOffTexture;
        private Texture2D dotOnTexture;
        private Texture2D dotDimTexture;
        private Texture2D dotLitTexture;
        private Texture2D dotShadowTexture;
        private Rectangle backgroundRect;
        private Rectangle stripRect;
        /// <summary>
        /// Scratch builder for the substitutions in HyphenateText, emptied after each use.
        /// </summary>
        private readonly StringBuilder builder = new StringBuilder();
        /// <summary>
        /// Set from the constructor argument; it decides whether copies go through GeometryUtil.
        /// </summary>
        private bool useMipmaps = false;
        private const string FontName = "db_fnt2";
        private const string AccentedChars = "áčďéěíňóřšťúůýžÁČĎÉĚÍŇÓŘŠŤÚŮÝŽ";
        private const string LongVowels = "áéíýóú";
        private const string ShortVowels = "aeiyou";
        private const string CaronChars = "čďěřšťžůň";
        private const string PlainCaronChars = "cderstzun";
        private const string Alphabet = "aábcčdďeéěfghiíjklmnňoópqrřsštťuúůvwxyýzž";
        private const string AlphabetPlain = "aabccdceeefghiijklmnnoopqrrssttuuuvwxyyzz";
        private const string AlphabetUpper = "AABCCDCEEEFGHIIJKLMNNOOPQRRSSTTUUUVWXYYZZ";
        private const ushort RowCount = 0x13;
        /// <summary>
        /// The base folder for glyph files, resolved once from the application's base directory.
        /// </summary>
        private static readonly string dataFolder = Path.Combine(AppContext.BaseDirectory, StringTable.DataFolder());
        /// <summary>
        /// Static glyph cache shared by every instance and filled on first use by GetGlyph.
        /// </summary>
        private static Dictionary<string, string> glyphs;
    }
}
