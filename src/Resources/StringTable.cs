/*
 * Serves a fixed table of strings that are loaded from an embedded UTF-8 text resource and handed
 * out through numbered static accessors. The static constructor reads the resource, splits it on
 * line feeds and unescapes each line. It writes the UTF-8 bytes of those lines back to back into
 * EncodedData, then sizes Cache with one slot per line it read. Each accessor returns its Cache
 * slot when that slot is set, and otherwise calls Decode with a fixed slot index, byte offset and
 * byte length; Decode turns that byte slice into a string and stores it in the slot. Offsets and
 * lengths count encoded bytes, so any change to the resource that alters a line's byte length
 * shifts every later entry away from its hard-coded position.
 */
using System.Runtime.InteropServices;

namespace Resources
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal partial class StringTable
	{
		/// <summary>
		/// UTF-8 bytes of every unescaped line, joined with no separator, so entry boundaries exist
		/// only as the offset and length pairs written into the accessors. Every Decode call reads
		/// from this one array; Text0 reads bytes 0 to 28 and Text1 begins at byte 29. The
		/// accessors' offsets describe only the layout built by the static constructor, so they
		/// hold only while this field keeps that array.
		/// </summary>
		internal static byte[] EncodedData;
		/// <summary>
		/// Lazy string cache with one slot per line read by the static constructor, where null
		/// means the entry has not been decoded yet. After its first call, an accessor returns the
		/// same string instance on every later call. A slot index at or past Cache.Length throws
		/// IndexOutOfRangeException, so Text3893, which uses slot 3375, needs the resource to yield
		/// at least 3376 lines before its final line feed.
		/// </summary>
		internal static string[] Cache;

		/// <summary>
		/// The runtime runs this once, before the first use of any static member, so EncodedData
		/// and Cache are set whenever an accessor runs. If no resource named StringTable.txt
		/// exists, GetManifestResourceStream returns null and the StreamReader constructor throws
		/// ArgumentNullException. Any exception here surfaces as TypeInitializationException, and
		/// every later use of the class fails the same way.
		/// </summary>
		static StringTable()
		{
			// ReadToEnd loads the whole resource as one string before splitting. Split on '\n'
			// keeps any '\r' at a line's end as part of that line, and that '\r' is encoded as an
			// extra byte. Converting the resource between LF and CRLF line ends would therefore
			// move every entry after the first line off its hard-coded offset.
			string[] lines = new System.IO.StreamReader(typeof(StringTable).Assembly.GetManifestResourceStream("StringTable.txt"), System.Text.Encoding.UTF8).ReadToEnd().Split('\n');
			// Gathers the encoded lines in file order; the stream position after each write is the
			// byte offset where the next line's bytes begin.
			System.IO.MemoryStream data = new System.IO.MemoryStream();
			// Stops at lines.Length - 1, so the piece after the last line feed is skipped. A
			// resource that ends in a line feed leaves only an empty piece there, while text after
			// the last line feed is dropped. With three line feeds, Split yields four pieces and
			// pieces 0 to 2 are written.
			for (int i = 0; i < lines.Length - 1; i++)
			{
				byte[] bytes = System.Text.Encoding.UTF8.GetBytes(System.Text.RegularExpressions.Regex.Unescape(lines[i]));
				// No separator is written, so adjacent entries can be told apart only by the
				// length held in each accessor.
				data.Write(bytes, 0, bytes.Length);
			}
			// ToArray returns exactly the bytes written. EncodedData.Length is therefore the sum
			// of all line byte lengths, and it bounds every offset plus length that Decode can
			// read.
			EncodedData = data.ToArray();
			// Sized from the same count the loop uses, so the number of slots equals the number of
			// lines written into EncodedData.
			Cache = new string[lines.Length - 1];
		}

		/// <summary>
		/// Miss path shared by every accessor: it decodes length bytes of EncodedData starting at
		/// offset as UTF-8, stores the string in Cache[index] and returns it. Encoding.UTF8
		/// replaces invalid byte sequences with U+FFFD instead of throwing, so a slice whose ends
		/// split a multi-byte character yields replacement characters. A slice that runs past the
		/// end of the array throws ArgumentOutOfRangeException. Two threads that miss the same slot
		/// at once both decode the same bytes and store equal text, so either store leaves the slot
		/// with the same content.
		/// </summary>
		private static string Decode(int index, int offset, int length)
		{
			// A length of 0 is accepted and yields an empty string, which Text48 uses. A length of
			// 1 decodes to a single character below U+0080, or to U+FFFD for any byte of 0x80 or
			// above, because a lone byte cannot complete a longer UTF-8 sequence.
			string text = System.Text.Encoding.UTF8.GetString(EncodedData, offset, length);
			// Writing the slot before returning is what sends later calls down the cache path.
			// Even an empty result is non-null, so a zero-length entry is also decoded only once.
			Cache[index] = text;
			return text;
		}

		/// <summary>
		/// Every accessor has this shape: the ?? operator returns the cached string when the slot
		/// is non-null, and otherwise returns what Decode both stores and yields. Slot 0 spans
		/// bytes 0 through 28 of EncodedData, 29 bytes in all, and the next entry starts at 0 + 29
		/// = 29.
		/// </summary>
		public static string Text0()
		{
			return Cache[0] ?? Decode(0, 0, 29);
		}

		/// <summary>
		/// Offset 29 is where Text0's 29 bytes end, and 29 + 8 = 37 is where Text2 starts. Each
		/// offset in this run is the previous entry's offset plus its length, so editing one pair
		/// without the following ones makes neighbouring entries overlap or leave stray bytes
		/// between them.
		/// </summary>
		public static string Text1()
		{
			return Cache[1] ?? Decode(1, 29, 8);
		}

		/// <summary>
		/// Four bytes can hold one to four characters depending on their UTF-8 widths, so the
		/// length argument is a byte count and does not fix the returned string's Length. This
		/// entry covers bytes 37 to 40, and Text3 starts at 41.
		/// </summary>
		public static string Text2()
		{
			return Cache[2] ?? Decode(2, 37, 4);
		}

		public static string Text3()
		{
			return Cache[3] ?? Decode(3, 41, 14);
		}

		public static string Text4()
		{
			return Cache[4] ?? Decode(4, 55, 13);
		}

		/// <summary>
		/// Changing one entry's byte length means moving every later offset by the same difference.
		/// If this 27-byte entry grew to 29 bytes, Text6 would have to start at 97 instead of 95,
		/// Text7 at 122 instead of 120, and so on.
		/// </summary>
		public static string Text5()
		{
			return Cache[5] ?? Decode(5, 68, 27);
		}

		public static string Text6()
		{
			return Cache[6] ?? Decode(6, 95, 25);
		}

		public static string Text7()
		{
			return Cache[7] ?? Decode(7, 120, 28);
		}

		public static string Text8()
		{
			return Cache[8] ?? Decode(8, 148, 13);
		}

		/// <summary>
		/// Spans 34 bytes from 161, so it ends at byte 194 and Text10 begins at 161 + 34 = 195.
		/// From Text0 through Text422, the slot index in each body equals the number in the method
		/// name.
		/// </summary>
		public static string Text9()
		{
			return Cache[9] ?? Decode(9, 161, 34);
		}

		public static string Text10()
		{
			return Cache[10] ?? Decode(10, 195, 19);
		}

		public static string Text11()
		{
			return Cache[11] ?? Decode(11, 214, 20);
		}

		public static string Text12()
		{
			return Cache[12] ?? Decode(12, 234, 35);
		}

		public static string Text13()
		{
			return Cache[13] ?? Decode(13, 269, 18);
		}

		/// <summary>
		/// Decode runs for slot 14 only on the first call, or on first calls made at the same
		/// moment from several threads; every later call only reads Cache[14].
		/// </summary>
		public static string Text14()
		{
			return Cache[14] ?? Decode(14, 287, 10);
		}

		public static string Text15()
		{
			return Cache[15] ?? Decode(15, 297, 23);
		}

		public static string Text16()
		{
			return Cache[16] ?? Decode(16, 320, 19);
		}

		public static string Text17()
		{
			return Cache[17] ?? Decode(17, 339, 13);
		}

		public static string Text18()
		{
			return Cache[18] ?? Decode(18, 352, 27);
		}

		public static string Text19()
		{
			return Cache[19] ?? Decode(19, 379, 27);
		}

		public static string Text20()
		{
			return Cache[20] ?? Decode(20, 406, 25);
		}

		/// <summary>
		/// At 49 bytes this is the longest entry from Text0 to Text47. It runs from byte 431 to
		/// 479, and Text22 starts at 480.
		/// </summary>
		public static string Text21()
		{
			return Cache[21] ?? Decode(21, 431, 49);
		}

		public static string Text22()
		{
			return Cache[22] ?? Decode(22, 480, 9);
		}

		public static string Text23()
		{
			return Cache[23] ?? Decode(23, 489, 4);
		}

		public static string Text24()
		{
			return Cache[24] ?? Decode(24, 493, 10);
		}

		public static string Text25()
		{
			return Cache[25] ?? Decode(25, 503, 8);
		}

		public static string Text26()
		{
			return Cache[26] ?? Decode(26, 511, 24);
		}

		public static string Text27()
		{
			return Cache[27] ?? Decode(27, 535, 23);
		}

		public static string Text28()
		{
			return Cache[28] ?? Decode(28, 558, 35);
		}

		public static string Text29()
		{
			return Cache[29] ?? Decode(29, 593, 11);
		}

		public static string Text30()
		{
			return Cache[30] ?? Decode(30, 604, 7);
		}

		public static string Text31()
		{
			return Cache[31] ?? Decode(31, 611, 7);
		}

		public static string Text32()
		{
			return Cache[32] ?? Decode(32, 618, 20);
		}

		public static string Text33()
		{
			return Cache[33] ?? Decode(33, 638, 14);
		}

		public static string Text34()
		{
			return Cache[34] ?? Decode(34, 652, 20);
		}

		public static string Text35()
		{
			return Cache[35] ?? Decode(35, 672, 11);
		}

		public static string Text36()
		{
			return Cache[36] ?? Decode(36, 683, 28);
		}

		public static string Text37()
		{
			return Cache[37] ?? Decode(37, 711, 21);
		}

		public static string Text38()
		{
			return Cache[38] ?? Decode(38, 732, 25);
		}

		public static string Text39()
		{
			return Cache[39] ?? Decode(39, 757, 23);
		}

		public static string Text40()
		{
			return Cache[40] ?? Decode(40, 780, 16);
		}

		public static string Text41()
		{
			return Cache[41] ?? Decode(41, 796, 22);
		}

		public static string Text42()
		{
			return Cache[42] ?? Decode(42, 818, 6);
		}

		public static string Text43()
		{
			return Cache[43] ?? Decode(43, 824, 6);
		}

		/// <summary>
		/// Text44 and Text45 take 37 and 40 bytes from 830, so Text46 starts at 830 + 77 = 907.
		/// </summary>
		public static string Text44()
		{
			return Cache[44] ?? Decode(44, 830, 37);
		}

		public static string Text45()
		{
			return Cache[45] ?? Decode(45, 867, 40);
		}

		public static string Text46()
		{
			return Cache[46] ?? Decode(46, 907, 5);
		}

		public static string Text47()
		{
			return Cache[47] ?? Decode(47, 912, 19);
		}

		/// <summary>
		/// Length 0 makes Decode return an empty string, and that string is stored, so later calls
		/// return it without decoding. The entry takes no bytes: Text47 ends at 912 + 19 = 931, and
		/// both this entry and Text49 use offset 931.
		/// </summary>
		public static string Text48()
		{
			return Cache[48] ?? Decode(48, 931, 0);
		}

		/// <summary>
		/// Shares offset 931 with the zero-length Text48 and covers bytes 931 to 943, so Text50
		/// starts at 944.
		/// </summary>
		public static string Text49()
		{
			return Cache[49] ?? Decode(49, 931, 13);
		}

		public static string Text50()
		{
			return Cache[50] ?? Decode(50, 944, 14);
		}

		public static string Text51()
		{
			return Cache[51] ?? Decode(51, 958, 3);
		}

		public static string Text52()
		{
			return Cache[52] ?? Decode(52, 961, 37);
		}

		public static string Text53()
		{
			return Cache[53] ?? Decode(53, 998, 23);
		}

		public static string Text54()
		{
			return Cache[54] ?? Decode(54, 1021, 14);
		}

		public static string Text55()
		{
			return Cache[55] ?? Decode(55, 1035, 10);
		}

		public static string Text56()
		{
			return Cache[56] ?? Decode(56, 1045, 21);
		}

		public static string Text57()
		{
			return Cache[57] ?? Decode(57, 1066, 17);
		}

		public static string Text58()
		{
			return Cache[58] ?? Decode(58, 1083, 6);
		}

		public static string Text59()
		{
			return Cache[59] ?? Decode(59, 1089, 9);
		}

		public static string Text60()
		{
			return Cache[60] ?? Decode(60, 1098, 12);
		}

		public static string Text61()
		{
			return Cache[61] ?? Decode(61, 1110, 16);
		}

		public static string Text62()
		{
			return Cache[62] ?? Decode(62, 1126, 4);
		}

		public static string Text63()
		{
			return Cache[63] ?? Decode(63, 1130, 6);
		}

		public static string Text64()
		{
			return Cache[64] ?? Decode(64, 1136, 4);
		}

		/// <summary>
		/// The longest entry from Text0 to Text422: 97 bytes from 1140, ending at byte 1236, with
		/// Text66 at 1140 + 97 = 1237.
		/// </summary>
		public static string Text65()
		{
			return Cache[65] ?? Decode(65, 1140, 97);
		}

		public static string Text66()
		{
			return Cache[66] ?? Decode(66, 1237, 16);
		}

		public static string Text67()
		{
			return Cache[67] ?? Decode(67, 1253, 26);
		}

		/// <summary>
		/// Two bytes from 1279 decode to either two single-byte characters or one two-byte
		/// character; Text69 begins at 1281.
		/// </summary>
		public static string Text68()
		{
			return Cache[68] ?? Decode(68, 1279, 2);
		}

		public static string Text69()
		{
			return Cache[69] ?? Decode(69, 1281, 28);
		}

		public static string Text70()
		{
			return Cache[70] ?? Decode(70, 1309, 14);
		}

		public static string Text71()
		{
			return Cache[71] ?? Decode(71, 1323, 10);
		}

		public static string Text72()
		{
			return Cache[72] ?? Decode(72, 1333, 16);
		}

		public static string Text73()
		{
			return Cache[73] ?? Decode(73, 1349, 17);
		}

		public static string Text74()
		{
			return Cache[74] ?? Decode(74, 1366, 6);
		}

		public static string Text75()
		{
			return Cache[75] ?? Decode(75, 1372, 8);
		}

		public static string Text76()
		{
			return Cache[76] ?? Decode(76, 1380, 12);
		}

		public static string Text77()
		{
			return Cache[77] ?? Decode(77, 1392, 9);
		}

		public static string Text78()
		{
			return Cache[78] ?? Decode(78, 1401, 13);
		}

		public static string Text79()
		{
			return Cache[79] ?? Decode(79, 1414, 27);
		}

		public static string Text80()
		{
			return Cache[80] ?? Decode(80, 1441, 7);
		}

		public static string Text81()
		{
			return Cache[81] ?? Decode(81, 1448, 16);
		}

		public static string Text82()
		{
			return Cache[82] ?? Decode(82, 1464, 10);
		}

		public static string Text83()
		{
			return Cache[83] ?? Decode(83, 1474, 8);
		}

		public static string Text84()
		{
			return Cache[84] ?? Decode(84, 1482, 17);
		}

		/// <summary>
		/// 53 bytes from 1499 end at byte 1551, so Text86 begins at 1552.
		/// </summary>
		public static string Text85()
		{
			return Cache[85] ?? Decode(85, 1499, 53);
		}

		public static string Text86()
		{
			return Cache[86] ?? Decode(86, 1552, 24);
		}

		public static string Text87()
		{
			return Cache[87] ?? Decode(87, 1576, 4);
		}

		public static string Text88()
		{
			return Cache[88] ?? Decode(88, 1580, 22);
		}

		public static string Text89()
		{
			return Cache[89] ?? Decode(89, 1602, 19);
		}

		public static string Text90()
		{
			return Cache[90] ?? Decode(90, 1621, 18);
		}

		public static string Text91()
		{
			return Cache[91] ?? Decode(91, 1639, 20);
		}

		public static string Text92()
		{
			return Cache[92] ?? Decode(92, 1659, 22);
		}

		public static string Text93()
		{
			return Cache[93] ?? Decode(93, 1681, 14);
		}

		/// <summary>
		/// A single byte at 1695, so the result is at most one character long; Text95 follows at
		/// 1696.
		/// </summary>
		public static string Text94()
		{
			return Cache[94] ?? Decode(94, 1695, 1);
		}

		/// <summary>
		/// First of five entries of 38, 37, 38, 38 and 38 bytes from 1696. Together they take 189
		/// bytes, which brings Text100 to 1696 + 189 = 1885.
		/// </summary>
		public static string Text95()
		{
			return Cache[95] ?? Decode(95, 1696, 38);
		}

		public static string Text96()
		{
			return Cache[96] ?? Decode(96, 1734, 37);
		}

		public static string Text97()
		{
			return Cache[97] ?? Decode(97, 1771, 38);
		}

		public static string Text98()
		{
			return Cache[98] ?? Decode(98, 1809, 38);
		}

		public static string Text99()
		{
			return Cache[99] ?? Decode(99, 1847, 38);
		}

		/// <summary>
		/// One byte at 1885, directly after the five longer entries; Text101 then takes six bytes
		/// from 1886.
		/// </summary>
		public static string Text100()
		{
			return Cache[100] ?? Decode(100, 1885, 1);
		}

		public static string Text101()
		{
			return Cache[101] ?? Decode(101, 1886, 6);
		}

		public static string Text102()
		{
			return Cache[102] ?? Decode(102, 1892, 1);
		}

		public static string Text103()
		{
			return Cache[103] ?? Decode(103, 1893, 3);
		}

		public static string Text104()
		{
			return Cache[104] ?? Decode(104, 1896, 5);
		}

		/// <summary>
		/// Starts a run of five 11-byte entries, Text105 to Text109, at 1901, 1912, 1923, 1934 and
		/// 1945. The run ends at 1945 + 11 = 1956, the offset of Text110. Equal lengths say nothing
		/// about whether the texts are equal.
		/// </summary>
		public static string Text105()
		{
			return Cache[105] ?? Decode(105, 1901, 11);
		}

		public static string Text106()
		{
			return Cache[106] ?? Decode(106, 1912, 11);
		}

		public static string Text107()
		{
			return Cache[107] ?? Decode(107, 1923, 11);
		}

		public static string Text108()
		{
			return Cache[108] ?? Decode(108, 1934, 11);
		}

		public static string Text109()
		{
			return Cache[109] ?? Decode(109, 1945, 11);
		}

		public static string Text110()
		{
			return Cache[110] ?? Decode(110, 1956, 13);
		}

		public static string Text111()
		{
			return Cache[111] ?? Decode(111, 1969, 13);
		}

		public static string Text112()
		{
			return Cache[112] ?? Decode(112, 1982, 6);
		}

		public static string Text113()
		{
			return Cache[113] ?? Decode(113, 1988, 7);
		}

		public static string Text114()
		{
			return Cache[114] ?? Decode(114, 1995, 5);
		}

		public static string Text115()
		{
			return Cache[115] ?? Decode(115, 2000, 14);
		}

		public static string Text116()
		{
			return Cache[116] ?? Decode(116, 2014, 12);
		}

		public static string Text117()
		{
			return Cache[117] ?? Decode(117, 2026, 13);
		}

		public static string Text118()
		{
			return Cache[118] ?? Decode(118, 2039, 19);
		}

		public static string Text119()
		{
			return Cache[119] ?? Decode(119, 2058, 22);
		}

		public static string Text120()
		{
			return Cache[120] ?? Decode(120, 2080, 22);
		}

		public static string Text121()
		{
			return Cache[121] ?? Decode(121, 2102, 22);
		}

		public static string Text122()
		{
			return Cache[122] ?? Decode(122, 2124, 23);
		}

		public static string Text123()
		{
			return Cache[123] ?? Decode(123, 2147, 24);
		}

		public static string Text124()
		{
			return Cache[124] ?? Decode(124, 2171, 15);
		}

		public static string Text125()
		{
			return Cache[125] ?? Decode(125, 2186, 18);
		}

		public static string Text126()
		{
			return Cache[126] ?? Decode(126, 2204, 17);
		}

		public static string Text127()
		{
			return Cache[127] ?? Decode(127, 2221, 15);
		}

		public static string Text128()
		{
			return Cache[128] ?? Decode(128, 2236, 17);
		}

		public static string Text129()
		{
			return Cache[129] ?? Decode(129, 2253, 20);
		}

		public static string Text130()
		{
			return Cache[130] ?? Decode(130, 2273, 21);
		}

		public static string Text131()
		{
			return Cache[131] ?? Decode(131, 2294, 15);
		}

		public static string Text132()
		{
			return Cache[132] ?? Decode(132, 2309, 16);
		}

		public static string Text133()
		{
			return Cache[133] ?? Decode(133, 2325, 18);
		}

		public static string Text134()
		{
			return Cache[134] ?? Decode(134, 2343, 17);
		}

		public static string Text135()
		{
			return Cache[135] ?? Decode(135, 2360, 25);
		}

		public static string Text136()
		{
			return Cache[136] ?? Decode(136, 2385, 18);
		}

		public static string Text137()
		{
			return Cache[137] ?? Decode(137, 2403, 16);
		}

		/// <summary>
		/// One byte at 2419; Text139 follows at 2420.
		/// </summary>
		public static string Text138()
		{
			return Cache[138] ?? Decode(138, 2419, 1);
		}

		public static string Text139()
		{
			return Cache[139] ?? Decode(139, 2420, 15);
		}

		public static string Text140()
		{
			return Cache[140] ?? Decode(140, 2435, 4);
		}

		/// <summary>
		/// Text141 and Text142 are single bytes at 2439 and 2440, so Text143 begins at 2441.
		/// </summary>
		public static string Text141()
		{
			return Cache[141] ?? Decode(141, 2439, 1);
		}

		public static string Text142()
		{
			return Cache[142] ?? Decode(142, 2440, 1);
		}

		public static string Text143()
		{
			return Cache[143] ?? Decode(143, 2441, 9);
		}

		public static string Text144()
		{
			return Cache[144] ?? Decode(144, 2450, 16);
		}

		public static string Text145()
		{
			return Cache[145] ?? Decode(145, 2466, 22);
		}

		public static string Text146()
		{
			return Cache[146] ?? Decode(146, 2488, 17);
		}

		public static string Text147()
		{
			return Cache[147] ?? Decode(147, 2505, 23);
		}

		public static string Text148()
		{
			return Cache[148] ?? Decode(148, 2528, 23);
		}

		public static string Text149()
		{
			return Cache[149] ?? Decode(149, 2551, 20);
		}

		public static string Text150()
		{
			return Cache[150] ?? Decode(150, 2571, 26);
		}

		public static string Text151()
		{
			return Cache[151] ?? Decode(151, 2597, 20);
		}

		public static string Text152()
		{
			return Cache[152] ?? Decode(152, 2617, 18);
		}

		public static string Text153()
		{
			return Cache[153] ?? Decode(153, 2635, 19);
		}

		public static string Text154()
		{
			return Cache[154] ?? Decode(154, 2654, 19);
		}

		public static string Text155()
		{
			return Cache[155] ?? Decode(155, 2673, 17);
		}

		public static string Text156()
		{
			return Cache[156] ?? Decode(156, 2690, 17);
		}

		/// <summary>
		/// One byte at 2707, followed by Text158 to Text176, whose lengths of 5 to 7 bytes take
		/// them from 2708 up to 2825; Text177 then starts at 2826.
		/// </summary>
		public static string Text157()
		{
			return Cache[157] ?? Decode(157, 2707, 1);
		}

		public static string Text158()
		{
			return Cache[158] ?? Decode(158, 2708, 6);
		}

		public static string Text159()
		{
			return Cache[159] ?? Decode(159, 2714, 6);
		}

		public static string Text160()
		{
			return Cache[160] ?? Decode(160, 2720, 7);
		}

		public static string Text161()
		{
			return Cache[161] ?? Decode(161, 2727, 6);
		}

		public static string Text162()
		{
			return Cache[162] ?? Decode(162, 2733, 7);
		}

		public static string Text163()
		{
			return Cache[163] ?? Decode(163, 2740, 5);
		}

		public static string Text164()
		{
			return Cache[164] ?? Decode(164, 2745, 5);
		}

		public static string Text165()
		{
			return Cache[165] ?? Decode(165, 2750, 7);
		}

		public static string Text166()
		{
			return Cache[166] ?? Decode(166, 2757, 6);
		}

		public static string Text167()
		{
			return Cache[167] ?? Decode(167, 2763, 5);
		}

		public static string Text168()
		{
			return Cache[168] ?? Decode(168, 2768, 6);
		}

		public static string Text169()
		{
			return Cache[169] ?? Decode(169, 2774, 6);
		}

		public static string Text170()
		{
			return Cache[170] ?? Decode(170, 2780, 5);
		}

		public static string Text171()
		{
			return Cache[171] ?? Decode(171, 2785, 6);
		}

		public static string Text172()
		{
			return Cache[172] ?? Decode(172, 2791, 7);
		}

		public static string Text173()
		{
			return Cache[173] ?? Decode(173, 2798, 7);
		}

		public static string Text174()
		{
			return Cache[174] ?? Decode(174, 2805, 7);
		}

		public static string Text175()
		{
			return Cache[175] ?? Decode(175, 2812, 7);
		}

		public static string Text176()
		{
			return Cache[176] ?? Decode(176, 2819, 7);
		}

		public static string Text177()
		{
			return Cache[177] ?? Decode(177, 2826, 2);
		}

		public static string Text178()
		{
			return Cache[178] ?? Decode(178, 2828, 3);
		}

		public static string Text179()
		{
			return Cache[179] ?? Decode(179, 2831, 2);
		}

		public static string Text180()
		{
			return Cache[180] ?? Decode(180, 2833, 3);
		}

		/// <summary>
		/// Text181 to Text184 each read one byte, at 2836, 2837, 2838 and 2839, and Text185
		/// continues at 2840.
		/// </summary>
		public static string Text181()
		{
			return Cache[181] ?? Decode(181, 2836, 1);
		}

		public static string Text182()
		{
			return Cache[182] ?? Decode(182, 2837, 1);
		}

		public static string Text183()
		{
			return Cache[183] ?? Decode(183, 2838, 1);
		}

		public static string Text184()
		{
			return Cache[184] ?? Decode(184, 2839, 1);
		}

		public static string Text185()
		{
			return Cache[185] ?? Decode(185, 2840, 2);
		}

		public static string Text186()
		{
			return Cache[186] ?? Decode(186, 2842, 2);
		}

		public static string Text187()
		{
			return Cache[187] ?? Decode(187, 2844, 1);
		}

		public static string Text188()
		{
			return Cache[188] ?? Decode(188, 2845, 2);
		}

		public static string Text189()
		{
			return Cache[189] ?? Decode(189, 2847, 3);
		}

		public static string Text190()
		{
			return Cache[190] ?? Decode(190, 2850, 3);
		}

		public static string Text191()
		{
			return Cache[191] ?? Decode(191, 2853, 3);
		}

		public static string Text192()
		{
			return Cache[192] ?? Decode(192, 2856, 3);
		}

		public static string Text193()
		{
			return Cache[193] ?? Decode(193, 2859, 3);
		}

		public static string Text194()
		{
			return Cache[194] ?? Decode(194, 2862, 5);
		}

		public static string Text195()
		{
			return Cache[195] ?? Decode(195, 2867, 5);
		}

		public static string Text196()
		{
			return Cache[196] ?? Decode(196, 2872, 5);
		}

		public static string Text197()
		{
			return Cache[197] ?? Decode(197, 2877, 8);
		}

		public static string Text198()
		{
			return Cache[198] ?? Decode(198, 2885, 2);
		}

		public static string Text199()
		{
			return Cache[199] ?? Decode(199, 2887, 2);
		}

		public static string Text200()
		{
			return Cache[200] ?? Decode(200, 2889, 2);
		}

		public static string Text201()
		{
			return Cache[201] ?? Decode(201, 2891, 11);
		}

		public static string Text202()
		{
			return Cache[202] ?? Decode(202, 2902, 5);
		}

		public static string Text203()
		{
			return Cache[203] ?? Decode(203, 2907, 5);
		}

		public static string Text204()
		{
			return Cache[204] ?? Decode(204, 2912, 10);
		}

		public static string Text205()
		{
			return Cache[205] ?? Decode(205, 2922, 11);
		}

		public static string Text206()
		{
			return Cache[206] ?? Decode(206, 2933, 6);
		}

		public static string Text207()
		{
			return Cache[207] ?? Decode(207, 2939, 5);
		}

		public static string Text208()
		{
			return Cache[208] ?? Decode(208, 2944, 7);
		}

		public static string Text209()
		{
			return Cache[209] ?? Decode(209, 2951, 7);
		}

		public static string Text210()
		{
			return Cache[210] ?? Decode(210, 2958, 6);
		}

		public static string Text211()
		{
			return Cache[211] ?? Decode(211, 2964, 13);
		}

		public static string Text212()
		{
			return Cache[212] ?? Decode(212, 2977, 9);
		}

		public static string Text213()
		{
			return Cache[213] ?? Decode(213, 2986, 23);
		}

		public static string Text214()
		{
			return Cache[214] ?? Decode(214, 3009, 22);
		}

		public static string Text215()
		{
			return Cache[215] ?? Decode(215, 3031, 17);
		}

		public static string Text216()
		{
			return Cache[216] ?? Decode(216, 3048, 18);
		}

		public static string Text217()
		{
			return Cache[217] ?? Decode(217, 3066, 16);
		}

		public static string Text218()
		{
			return Cache[218] ?? Decode(218, 3082, 17);
		}

		public static string Text219()
		{
			return Cache[219] ?? Decode(219, 3099, 9);
		}

		public static string Text220()
		{
			return Cache[220] ?? Decode(220, 3108, 10);
		}

		public static string Text221()
		{
			return Cache[221] ?? Decode(221, 3118, 15);
		}

		public static string Text222()
		{
			return Cache[222] ?? Decode(222, 3133, 16);
		}

		public static string Text223()
		{
			return Cache[223] ?? Decode(223, 3149, 15);
		}

		public static string Text224()
		{
			return Cache[224] ?? Decode(224, 3164, 16);
		}

		public static string Text225()
		{
			return Cache[225] ?? Decode(225, 3180, 15);
		}

		public static string Text226()
		{
			return Cache[226] ?? Decode(226, 3195, 16);
		}

		public static string Text227()
		{
			return Cache[227] ?? Decode(227, 3211, 15);
		}

		public static string Text228()
		{
			return Cache[228] ?? Decode(228, 3226, 17);
		}

		public static string Text229()
		{
			return Cache[229] ?? Decode(229, 3243, 16);
		}

		public static string Text230()
		{
			return Cache[230] ?? Decode(230, 3259, 17);
		}

		/// <summary>
		/// Text231 to Text233 take 22, 30 and 34 bytes from 3276, so Text234 starts at 3276 + 86 =
		/// 3362.
		/// </summary>
		public static string Text231()
		{
			return Cache[231] ?? Decode(231, 3276, 22);
		}

		public static string Text232()
		{
			return Cache[232] ?? Decode(232, 3298, 30);
		}

		public static string Text233()
		{
			return Cache[233] ?? Decode(233, 3328, 34);
		}

		public static string Text234()
		{
			return Cache[234] ?? Decode(234, 3362, 11);
		}

		public static string Text235()
		{
			return Cache[235] ?? Decode(235, 3373, 15);
		}

		public static string Text236()
		{
			return Cache[236] ?? Decode(236, 3388, 4);
		}

		/// <summary>
		/// Text237 and Text238 take 35 and 36 bytes from 3392, ending at 3462, and Text239 begins
		/// at 3463.
		/// </summary>
		public static string Text237()
		{
			return Cache[237] ?? Decode(237, 3392, 35);
		}

		public static string Text238()
		{
			return Cache[238] ?? Decode(238, 3427, 36);
		}

		public static string Text239()
		{
			return Cache[239] ?? Decode(239, 3463, 13);
		}

		public static string Text240()
		{
			return Cache[240] ?? Decode(240, 3476, 6);
		}

		public static string Text241()
		{
			return Cache[241] ?? Decode(241, 3482, 3);
		}

		public static string Text242()
		{
			return Cache[242] ?? Decode(242, 3485, 28);
		}

		public static string Text243()
		{
			return Cache[243] ?? Decode(243, 3513, 9);
		}

		public static string Text244()
		{
			return Cache[244] ?? Decode(244, 3522, 3);
		}

		public static string Text245()
		{
			return Cache[245] ?? Decode(245, 3525, 11);
		}

		public static string Text246()
		{
			return Cache[246] ?? Decode(246, 3536, 14);
		}

		public static string Text247()
		{
			return Cache[247] ?? Decode(247, 3550, 7);
		}

		public static string Text248()
		{
			return Cache[248] ?? Decode(248, 3557, 4);
		}

		public static string Text249()
		{
			return Cache[249] ?? Decode(249, 3561, 1);
		}

		public static string Text250()
		{
			return Cache[250] ?? Decode(250, 3562, 7);
		}

		public static string Text251()
		{
			return Cache[251] ?? Decode(251, 3569, 8);
		}

		public static string Text252()
		{
			return Cache[252] ?? Decode(252, 3577, 7);
		}

		public static string Text253()
		{
			return Cache[253] ?? Decode(253, 3584, 8);
		}

		public static string Text254()
		{
			return Cache[254] ?? Decode(254, 3592, 7);
		}

		public static string Text255()
		{
			return Cache[255] ?? Decode(255, 3599, 3);
		}

		public static string Text256()
		{
			return Cache[256] ?? Decode(256, 3602, 2);
		}

		public static string Text257()
		{
			return Cache[257] ?? Decode(257, 3604, 3);
		}

		public static string Text258()
		{
			return Cache[258] ?? Decode(258, 3607, 1);
		}

		public static string Text259()
		{
			return Cache[259] ?? Decode(259, 3608, 1);
		}

		public static string Text260()
		{
			return Cache[260] ?? Decode(260, 3609, 5);
		}

		public static string Text261()
		{
			return Cache[261] ?? Decode(261, 3614, 14);
		}

		public static string Text262()
		{
			return Cache[262] ?? Decode(262, 3628, 14);
		}

		public static string Text263()
		{
			return Cache[263] ?? Decode(263, 3642, 10);
		}

		public static string Text264()
		{
			return Cache[264] ?? Decode(264, 3652, 12);
		}

		public static string Text265()
		{
			return Cache[265] ?? Decode(265, 3664, 12);
		}

		public static string Text266()
		{
			return Cache[266] ?? Decode(266, 3676, 11);
		}

		public static string Text267()
		{
			return Cache[267] ?? Decode(267, 3687, 11);
		}

		public static string Text268()
		{
			return Cache[268] ?? Decode(268, 3698, 8);
		}

		public static string Text269()
		{
			return Cache[269] ?? Decode(269, 3706, 2);
		}

		public static string Text270()
		{
			return Cache[270] ?? Decode(270, 3708, 8);
		}

		public static string Text271()
		{
			return Cache[271] ?? Decode(271, 3716, 3);
		}

		public static string Text272()
		{
			return Cache[272] ?? Decode(272, 3719, 8);
		}

		public static string Text273()
		{
			return Cache[273] ?? Decode(273, 3727, 3);
		}

		/// <summary>
		/// Opens a run of 33 five-byte entries, Text274 to Text306, each starting five bytes after
		/// the one before: 3730, 3735, 3740 and so on. The run covers 33 × 5 = 165 bytes, so
		/// Text307 starts at 3730 + 165 = 3895.
		/// </summary>
		public static string Text274()
		{
			return Cache[274] ?? Decode(274, 3730, 5);
		}

		public static string Text275()
		{
			return Cache[275] ?? Decode(275, 3735, 5);
		}

		public static string Text276()
		{
			return Cache[276] ?? Decode(276, 3740, 5);
		}

		public static string Text277()
		{
			return Cache[277] ?? Decode(277, 3745, 5);
		}

		public static string Text278()
		{
			return Cache[278] ?? Decode(278, 3750, 5);
		}

		public static string Text279()
		{
			return Cache[279] ?? Decode(279, 3755, 5);
		}

		public static string Text280()
		{
			return Cache[280] ?? Decode(280, 3760, 5);
		}

		public static string Text281()
		{
			return Cache[281] ?? Decode(281, 3765, 5);
		}

		public static string Text282()
		{
			return Cache[282] ?? Decode(282, 3770, 5);
		}

		public static string Text283()
		{
			return Cache[283] ?? Decode(283, 3775, 5);
		}

		public static string Text284()
		{
			return Cache[284] ?? Decode(284, 3780, 5);
		}

		public static string Text285()
		{
			return Cache[285] ?? Decode(285, 3785, 5);
		}

		public static string Text286()
		{
			return Cache[286] ?? Decode(286, 3790, 5);
		}

		public static string Text287()
		{
			return Cache[287] ?? Decode(287, 3795, 5);
		}

		public static string Text288()
		{
			return Cache[288] ?? Decode(288, 3800, 5);
		}

		public static string Text289()
		{
			return Cache[289] ?? Decode(289, 3805, 5);
		}

		public static string Text290()
		{
			return Cache[290] ?? Decode(290, 3810, 5);
		}

		public static string Text291()
		{
			return Cache[291] ?? Decode(291, 3815, 5);
		}

		public static string Text292()
		{
			return Cache[292] ?? Decode(292, 3820, 5);
		}

		public static string Text293()
		{
			return Cache[293] ?? Decode(293, 3825, 5);
		}

		public static string Text294()
		{
			return Cache[294] ?? Decode(294, 3830, 5);
		}

		public static string Text295()
		{
			return Cache[295] ?? Decode(295, 3835, 5);
		}

		public static string Text296()
		{
			return Cache[296] ?? Decode(296, 3840, 5);
		}

		public static string Text297()
		{
			return Cache[297] ?? Decode(297, 3845, 5);
		}

		public static string Text298()
		{
			return Cache[298] ?? Decode(298, 3850, 5);
		}

		public static string Text299()
		{
			return Cache[299] ?? Decode(299, 3855, 5);
		}

		public static string Text300()
		{
			return Cache[300] ?? Decode(300, 3860, 5);
		}

		public static string Text301()
		{
			return Cache[301] ?? Decode(301, 3865, 5);
		}

		public static string Text302()
		{
			return Cache[302] ?? Decode(302, 3870, 5);
		}

		public static string Text303()
		{
			return Cache[303] ?? Decode(303, 3875, 5);
		}

		public static string Text304()
		{
			return Cache[304] ?? Decode(304, 3880, 5);
		}

		public static string Text305()
		{
			return Cache[305] ?? Decode(305, 3885, 5);
		}

		public static string Text306()
		{
			return Cache[306] ?? Decode(306, 3890, 5);
		}

		/// <summary>
		/// One byte at 3895, right after the five-byte run. Text308 to Text313 that follow are two
		/// bytes each, at 3896, 3898, 3900, 3902, 3904 and 3906.
		/// </summary>
		public static string Text307()
		{
			return Cache[307] ?? Decode(307, 3895, 1);
		}

		public static string Text308()
		{
			return Cache[308] ?? Decode(308, 3896, 2);
		}

		public static string Text309()
		{
			return Cache[309] ?? Decode(309, 3898, 2);
		}

		public static string Text310()
		{
			return Cache[310] ?? Decode(310, 3900, 2);
		}

		public static string Text311()
		{
			return Cache[311] ?? Decode(311, 3902, 2);
		}

		public static string Text312()
		{
			return Cache[312] ?? Decode(312, 3904, 2);
		}

		public static string Text313()
		{
			return Cache[313] ?? Decode(313, 3906, 2);
		}

		/// <summary>
		/// 29 bytes from 3908, directly after the six two-byte entries end at 3906 + 2; Text315
		/// starts at 3937.
		/// </summary>
		public static string Text314()
		{
			return Cache[314] ?? Decode(314, 3908, 29);
		}

		public static string Text315()
		{
			return Cache[315] ?? Decode(315, 3937, 8);
		}

		public static string Text316()
		{
			return Cache[316] ?? Decode(316, 3945, 2);
		}

		public static string Text317()
		{
			return Cache[317] ?? Decode(317, 3947, 29);
		}

		public static string Text318()
		{
			return Cache[318] ?? Decode(318, 3976, 29);
		}

		public static string Text319()
		{
			return Cache[319] ?? Decode(319, 4005, 15);
		}

		public static string Text320()
		{
			return Cache[320] ?? Decode(320, 4020, 6);
		}

		public static string Text321()
		{
			return Cache[321] ?? Decode(321, 4026, 5);
		}

		public static string Text322()
		{
			return Cache[322] ?? Decode(322, 4031, 15);
		}

		public static string Text323()
		{
			return Cache[323] ?? Decode(323, 4046, 11);
		}

		public static string Text324()
		{
			return Cache[324] ?? Decode(324, 4057, 14);
		}

		public static string Text325()
		{
			return Cache[325] ?? Decode(325, 4071, 14);
		}

		public static string Text326()
		{
			return Cache[326] ?? Decode(326, 4085, 13);
		}

		public static string Text327()
		{
			return Cache[327] ?? Decode(327, 4098, 11);
		}

		public static string Text328()
		{
			return Cache[328] ?? Decode(328, 4109, 11);
		}

		public static string Text329()
		{
			return Cache[329] ?? Decode(329, 4120, 5);
		}

		public static string Text330()
		{
			return Cache[330] ?? Decode(330, 4125, 10);
		}

		public static string Text331()
		{
			return Cache[331] ?? Decode(331, 4135, 14);
		}

		public static string Text332()
		{
			return Cache[332] ?? Decode(332, 4149, 7);
		}

		/// <summary>
		/// 57 bytes from 4156 end at byte 4212, so Text334 starts at 4213.
		/// </summary>
		public static string Text333()
		{
			return Cache[333] ?? Decode(333, 4156, 57);
		}

		public static string Text334()
		{
			return Cache[334] ?? Decode(334, 4213, 29);
		}

		public static string Text335()
		{
			return Cache[335] ?? Decode(335, 4242, 35);
		}

		public static string Text336()
		{
			return Cache[336] ?? Decode(336, 4277, 30);
		}

		public static string Text337()
		{
			return Cache[337] ?? Decode(337, 4307, 4);
		}

		public static string Text338()
		{
			return Cache[338] ?? Decode(338, 4311, 2);
		}

		public static string Text339()
		{
			return Cache[339] ?? Decode(339, 4313, 5);
		}

		public static string Text340()
		{
			return Cache[340] ?? Decode(340, 4318, 22);
		}

		public static string Text341()
		{
			return Cache[341] ?? Decode(341, 4340, 1);
		}

		public static string Text342()
		{
			return Cache[342] ?? Decode(342, 4341, 1);
		}

		public static string Text343()
		{
			return Cache[343] ?? Decode(343, 4342, 1);
		}

		public static string Text344()
		{
			return Cache[344] ?? Decode(344, 4343, 19);
		}

		public static string Text345()
		{
			return Cache[345] ?? Decode(345, 4362, 11);
		}

		public static string Text346()
		{
			return Cache[346] ?? Decode(346, 4373, 14);
		}

		public static string Text347()
		{
			return Cache[347] ?? Decode(347, 4387, 9);
		}

		public static string Text348()
		{
			return Cache[348] ?? Decode(348, 4396, 9);
		}

		public static string Text349()
		{
			return Cache[349] ?? Decode(349, 4405, 6);
		}

		public static string Text350()
		{
			return Cache[350] ?? Decode(350, 4411, 10);
		}

		public static string Text351()
		{
			return Cache[351] ?? Decode(351, 4421, 13);
		}

		/// <summary>
		/// 33 bytes from 4434; Text353 then takes 23 bytes from 4467 and Text354 another 33 from
		/// 4490.
		/// </summary>
		public static string Text352()
		{
			return Cache[352] ?? Decode(352, 4434, 33);
		}

		public static string Text353()
		{
			return Cache[353] ?? Decode(353, 4467, 23);
		}

		public static string Text354()
		{
			return Cache[354] ?? Decode(354, 4490, 33);
		}

		/// <summary>
		/// Text355 to Text358 are four 24-byte entries at 4523, 4547, 4571 and 4595. Together they
		/// take 96 bytes, so Text359 starts at 4523 + 96 = 4619.
		/// </summary>
		public static string Text355()
		{
			return Cache[355] ?? Decode(355, 4523, 24);
		}

		public static string Text356()
		{
			return Cache[356] ?? Decode(356, 4547, 24);
		}

		public static string Text357()
		{
			return Cache[357] ?? Decode(357, 4571, 24);
		}

		public static string Text358()
		{
			return Cache[358] ?? Decode(358, 4595, 24);
		}

		public static string Text359()
		{
			return Cache[359] ?? Decode(359, 4619, 27);
		}

		public static string Text360()
		{
			return Cache[360] ?? Decode(360, 4646, 20);
		}

		public static string Text361()
		{
			return Cache[361] ?? Decode(361, 4666, 20);
		}

		public static string Text362()
		{
			return Cache[362] ?? Decode(362, 4686, 20);
		}

		public static string Text363()
		{
			return Cache[363] ?? Decode(363, 4706, 26);
		}

		public static string Text364()
		{
			return Cache[364] ?? Decode(364, 4732, 29);
		}

		/// <summary>
		/// Text365 to Text370 are six 20-byte entries from 4761 covering 120 bytes, so Text371
		/// starts at 4881.
		/// </summary>
		public static string Text365()
		{
			return Cache[365] ?? Decode(365, 4761, 20);
		}

		public static string Text366()
		{
			return Cache[366] ?? Decode(366, 4781, 20);
		}

		public static string Text367()
		{
			return Cache[367] ?? Decode(367, 4801, 20);
		}

		public static string Text368()
		{
			return Cache[368] ?? Decode(368, 4821, 20);
		}

		public static string Text369()
		{
			return Cache[369] ?? Decode(369, 4841, 20);
		}

		public static string Text370()
		{
			return Cache[370] ?? Decode(370, 4861, 20);
		}

		public static string Text371()
		{
			return Cache[371] ?? Decode(371, 4881, 19);
		}

		public static string Text372()
		{
			return Cache[372] ?? Decode(372, 4900, 24);
		}

		/// <summary>
		/// Starts a run of eighteen 25-byte entries, Text373 to Text390, from 4924. For Textn in
		/// the run the offset is 4924 + 25 × (n − 373); for example, Text378 is at 5049. The run
		/// ends at 4924 + 450 = 5374, where Text391 begins.
		/// </summary>
		public static string Text373()
		{
			return Cache[373] ?? Decode(373, 4924, 25);
		}

		public static string Text374()
		{
			return Cache[374] ?? Decode(374, 4949, 25);
		}

		public static string Text375()
		{
			return Cache[375] ?? Decode(375, 4974, 25);
		}

		public static string Text376()
		{
			return Cache[376] ?? Decode(376, 4999, 25);
		}

		public static string Text377()
		{
			return Cache[377] ?? Decode(377, 5024, 25);
		}

		public static string Text378()
		{
			return Cache[378] ?? Decode(378, 5049, 25);
		}

		public static string Text379()
		{
			return Cache[379] ?? Decode(379, 5074, 25);
		}

		public static string Text380()
		{
			return Cache[380] ?? Decode(380, 5099, 25);
		}

		public static string Text381()
		{
			return Cache[381] ?? Decode(381, 5124, 25);
		}

		public static string Text382()
		{
			return Cache[382] ?? Decode(382, 5149, 25);
		}

		public static string Text383()
		{
			return Cache[383] ?? Decode(383, 5174, 25);
		}

		public static string Text384()
		{
			return Cache[384] ?? Decode(384, 5199, 25);
		}

		public static string Text385()
		{
			return Cache[385] ?? Decode(385, 5224, 25);
		}

		public static string Text386()
		{
			return Cache[386] ?? Decode(386, 5249, 25);
		}

		public static string Text387()
		{
			return Cache[387] ?? Decode(387, 5274, 25);
		}

		public static string Text388()
		{
			return Cache[388] ?? Decode(388, 5299, 25);
		}

		public static string Text389()
		{
			return Cache[389] ?? Decode(389, 5324, 25);
		}

		public static string Text390()
		{
			return Cache[390] ?? Decode(390, 5349, 25);
		}

		/// <summary>
		/// Text391 to Text393 are single bytes at 5374, 5375 and 5376, and Text394 resumes at 5377.
		/// </summary>
		public static string Text391()
		{
			return Cache[391] ?? Decode(391, 5374, 1);
		}

		public static string Text392()
		{
			return Cache[392] ?? Decode(392, 5375, 1);
		}

		public static string Text393()
		{
			return Cache[393] ?? Decode(393, 5376, 1);
		}

		public static string Text394()
		{
			return Cache[394] ?? Decode(394, 5377, 26);
		}

		public static string Text395()
		{
			return Cache[395] ?? Decode(395, 5403, 29);
		}

		public static string Text396()
		{
			return Cache[396] ?? Decode(396, 5432, 34);
		}

		public static string Text397()
		{
			return Cache[397] ?? Decode(397, 5466, 25);
		}

		public static string Text398()
		{
			return Cache[398] ?? Decode(398, 5491, 2);
		}

		public static string Text399()
		{
			return Cache[399] ?? Decode(399, 5493, 25);
		}

		public static string Text400()
		{
			return Cache[400] ?? Decode(400, 5518, 28);
		}

		public static string Text401()
		{
			return Cache[401] ?? Decode(401, 5546, 4);
		}

		public static string Text402()
		{
			return Cache[402] ?? Decode(402, 5550, 10);
		}

		public static string Text403()
		{
			return Cache[403] ?? Decode(403, 5560, 29);
		}

		/// <summary>
		/// Text404 and Text405 read one byte each, at 5589 and 5590; Text406 begins at 5591.
		/// </summary>
		public static string Text404()
		{
			return Cache[404] ?? Decode(404, 5589, 1);
		}

		public static string Text405()
		{
			return Cache[405] ?? Decode(405, 5590, 1);
		}

		public static string Text406()
		{
			return Cache[406] ?? Decode(406, 5591, 21);
		}

		public static string Text407()
		{
			return Cache[407] ?? Decode(407, 5612, 5);
		}

		public static string Text408()
		{
			return Cache[408] ?? Decode(408, 5617, 7);
		}

		/// <summary>
		/// Text409 to Text413 take 29, 28, 29, 29 and 26 bytes from 5624, which adds up to 141
		/// bytes and puts Text414 at 5765.
		/// </summary>
		public static string Text409()
		{
			return Cache[409] ?? Decode(409, 5624, 29);
		}

		public static string Text410()
		{
			return Cache[410] ?? Decode(410, 5653, 28);
		}

		public static string Text411()
		{
			return Cache[411] ?? Decode(411, 5681, 29);
		}

		public static string Text412()
		{
			return Cache[412] ?? Decode(412, 5710, 29);
		}

		public static string Text413()
		{
			return Cache[413] ?? Decode(413, 5739, 26);
		}

		public static string Text414()
		{
			return Cache[414] ?? Decode(414, 5765, 5);
		}

		public static string Text415()
		{
			return Cache[415] ?? Decode(415, 5770, 7);
		}

		public static string Text416()
		{
			return Cache[416] ?? Decode(416, 5777, 5);
		}

		public static string Text417()
		{
			return Cache[417] ?? Decode(417, 5782, 7);
		}

		public static string Text418()
		{
			return Cache[418] ?? Decode(418, 5789, 5);
		}

		public static string Text419()
		{
			return Cache[419] ?? Decode(419, 5794, 25);
		}

		public static string Text420()
		{
			return Cache[420] ?? Decode(420, 5819, 25);
		}

		public static string Text421()
		{
			return Cache[421] ?? Decode(421, 5844, 26);
		}

		/// <summary>
		/// Slot 422 covers bytes 5870 to 5880, so this entry ends at byte 5881.
		/// </summary>
		public static string Text422()
		{
			return Cache[422] ?? Decode(422, 5870, 11);
		}

		/// <summary>
		/// From here on, the number in an accessor's name does not match its slot: Text1259 reads
		/// slot 3155 at byte 46833, while Text422 ended at slot 422 and byte 5881. No accessor
		/// between the two reads slots 423 to 3154 or bytes 5881 to 46832, so those slots stay null
		/// until Decode is called with their index.
		/// </summary>
		public static string Text1259()
		{
			return Cache[3155] ?? Decode(3155, 46833, 2);
		}

		/// <summary>
		/// Method numbers skip 1260 but slots do not: this is slot 3156, and its offset 46835 is
		/// Text1259's 46833 plus its 2 bytes. When editing, take the slot from the body, not from
		/// the name.
		/// </summary>
		public static string Text1261()
		{
			return Cache[3156] ?? Decode(3156, 46835, 3);
		}

		public static string Text1262()
		{
			return Cache[3157] ?? Decode(3157, 46838, 3);
		}

		public static string Text1265()
		{
			return Cache[3158] ?? Decode(3158, 46841, 4);
		}

		public static string Text1283()
		{
			return Cache[3159] ?? Decode(3159, 46845, 1);
		}

		public static string Text1376()
		{
			return Cache[3160] ?? Decode(3160, 46846, 2);
		}

		public static string Text1537()
		{
			return Cache[3161] ?? Decode(3161, 46848, 1);
		}

		public static string Text1538()
		{
			return Cache[3162] ?? Decode(3162, 46849, 1);
		}

		public static string Text1539()
		{
			return Cache[3163] ?? Decode(3163, 46850, 2);
		}

		public static string Text1542()
		{
			return Cache[3164] ?? Decode(3164, 46852, 2);
		}

		public static string Text1543()
		{
			return Cache[3165] ?? Decode(3165, 46854, 2);
		}

		public static string Text1563()
		{
			return Cache[3166] ?? Decode(3166, 46856, 2);
		}

		public static string Text1606()
		{
			return Cache[3167] ?? Decode(3167, 46858, 2);
		}

		/// <summary>
		/// Nine bytes from 46860 to 46868; Text1709 continues at 46869.
		/// </summary>
		public static string Text1660()
		{
			return Cache[3168] ?? Decode(3168, 46860, 9);
		}

		public static string Text1709()
		{
			return Cache[3169] ?? Decode(3169, 46869, 2);
		}

		public static string Text1785()
		{
			return Cache[3170] ?? Decode(3170, 46871, 1);
		}

		public static string Text1848()
		{
			return Cache[3171] ?? Decode(3171, 46872, 1);
		}

		/// <summary>
		/// Text2059 to Text2073 have consecutive names and consecutive slots, 3172 to 3186, with
		/// lengths of one to four bytes from 46873. The last of them ends at 46905 + 3, so Text2087
		/// starts at 46908.
		/// </summary>
		public static string Text2059()
		{
			return Cache[3172] ?? Decode(3172, 46873, 1);
		}

		public static string Text2060()
		{
			return Cache[3173] ?? Decode(3173, 46874, 2);
		}

		public static string Text2061()
		{
			return Cache[3174] ?? Decode(3174, 46876, 2);
		}

		public static string Text2062()
		{
			return Cache[3175] ?? Decode(3175, 46878, 2);
		}

		public static string Text2063()
		{
			return Cache[3176] ?? Decode(3176, 46880, 3);
		}

		public static string Text2064()
		{
			return Cache[3177] ?? Decode(3177, 46883, 1);
		}

		public static string Text2065()
		{
			return Cache[3178] ?? Decode(3178, 46884, 2);
		}

		public static string Text2066()
		{
			return Cache[3179] ?? Decode(3179, 46886, 2);
		}

		public static string Text2067()
		{
			return Cache[3180] ?? Decode(3180, 46888, 3);
		}

		public static string Text2068()
		{
			return Cache[3181] ?? Decode(3181, 46891, 3);
		}

		public static string Text2069()
		{
			return Cache[3182] ?? Decode(3182, 46894, 2);
		}

		public static string Text2070()
		{
			return Cache[3183] ?? Decode(3183, 46896, 3);
		}

		public static string Text2071()
		{
			return Cache[3184] ?? Decode(3184, 46899, 4);
		}

		public static string Text2072()
		{
			return Cache[3185] ?? Decode(3185, 46903, 2);
		}

		public static string Text2073()
		{
			return Cache[3186] ?? Decode(3186, 46905, 3);
		}

		public static string Text2087()
		{
			return Cache[3187] ?? Decode(3187, 46908, 11);
		}

		public static string Text2088()
		{
			return Cache[3188] ?? Decode(3188, 46919, 7);
		}

		/// <summary>
		/// 23 bytes from 46926 to 46948, in slot 3189; Text2092 follows with one byte at 46949.
		/// </summary>
		public static string Text2091()
		{
			return Cache[3189] ?? Decode(3189, 46926, 23);
		}

		public static string Text2092()
		{
			return Cache[3190] ?? Decode(3190, 46949, 1);
		}

		public static string Text2098()
		{
			return Cache[3191] ?? Decode(3191, 46950, 4);
		}

		public static string Text2106()
		{
			return Cache[3192] ?? Decode(3192, 46954, 5);
		}

		public static string Text2115()
		{
			return Cache[3193] ?? Decode(3193, 46959, 4);
		}

		public static string Text2119()
		{
			return Cache[3194] ?? Decode(3194, 46963, 6);
		}

		public static string Text2126()
		{
			return Cache[3195] ?? Decode(3195, 46969, 4);
		}

		/// <summary>
		/// 17 bytes from 46973 in slot 3196; Text2156 to Text2168 then run with lengths of 4 to 12
		/// bytes up to byte 47092.
		/// </summary>
		public static string Text2155()
		{
			return Cache[3196] ?? Decode(3196, 46973, 17);
		}

		public static string Text2156()
		{
			return Cache[3197] ?? Decode(3197, 46990, 5);
		}

		public static string Text2157()
		{
			return Cache[3198] ?? Decode(3198, 46995, 4);
		}

		public static string Text2158()
		{
			return Cache[3199] ?? Decode(3199, 46999, 10);
		}

		public static string Text2159()
		{
			return Cache[3200] ?? Decode(3200, 47009, 9);
		}

		public static string Text2160()
		{
			return Cache[3201] ?? Decode(3201, 47018, 5);
		}

		public static string Text2161()
		{
			return Cache[3202] ?? Decode(3202, 47023, 5);
		}

		public static string Text2162()
		{
			return Cache[3203] ?? Decode(3203, 47028, 11);
		}

		public static string Text2163()
		{
			return Cache[3204] ?? Decode(3204, 47039, 11);
		}

		public static string Text2164()
		{
			return Cache[3205] ?? Decode(3205, 47050, 5);
		}

		public static string Text2165()
		{
			return Cache[3206] ?? Decode(3206, 47055, 6);
		}

		public static string Text2166()
		{
			return Cache[3207] ?? Decode(3207, 47061, 10);
		}

		public static string Text2167()
		{
			return Cache[3208] ?? Decode(3208, 47071, 12);
		}

		public static string Text2168()
		{
			return Cache[3209] ?? Decode(3209, 47083, 10);
		}

		/// <summary>
		/// Opens a run of seventeen 3-byte entries, Text2277 to Text2293, in slots 3210 to 3226.
		/// Their 17 × 3 = 51 bytes from 47093 bring Text2373 to 47144.
		/// </summary>
		public static string Text2277()
		{
			return Cache[3210] ?? Decode(3210, 47093, 3);
		}

		public static string Text2278()
		{
			return Cache[3211] ?? Decode(3211, 47096, 3);
		}

		public static string Text2279()
		{
			return Cache[3212] ?? Decode(3212, 47099, 3);
		}

		public static string Text2280()
		{
			return Cache[3213] ?? Decode(3213, 47102, 3);
		}

		public static string Text2281()
		{
			return Cache[3214] ?? Decode(3214, 47105, 3);
		}

		public static string Text2282()
		{
			return Cache[3215] ?? Decode(3215, 47108, 3);
		}

		public static string Text2283()
		{
			return Cache[3216] ?? Decode(3216, 47111, 3);
		}

		public static string Text2284()
		{
			return Cache[3217] ?? Decode(3217, 47114, 3);
		}

		public static string Text2285()
		{
			return Cache[3218] ?? Decode(3218, 47117, 3);
		}

		public static string Text2286()
		{
			return Cache[3219] ?? Decode(3219, 47120, 3);
		}

		public static string Text2287()
		{
			return Cache[3220] ?? Decode(3220, 47123, 3);
		}

		public static string Text2288()
		{
			return Cache[3221] ?? Decode(3221, 47126, 3);
		}

		public static string Text2289()
		{
			return Cache[3222] ?? Decode(3222, 47129, 3);
		}

		public static string Text2290()
		{
			return Cache[3223] ?? Decode(3223, 47132, 3);
		}

		public static string Text2291()
		{
			return Cache[3224] ?? Decode(3224, 47135, 3);
		}

		public static string Text2292()
		{
			return Cache[3225] ?? Decode(3225, 47138, 3);
		}

		public static string Text2293()
		{
			return Cache[3226] ?? Decode(3226, 47141, 3);
		}

		public static string Text2373()
		{
			return Cache[3227] ?? Decode(3227, 47144, 2);
		}

		/// <summary>
		/// 24 bytes from 47146, among 2- and 3-byte entries, so Text2378 starts at 47170.
		/// </summary>
		public static string Text2374()
		{
			return Cache[3228] ?? Decode(3228, 47146, 24);
		}

		public static string Text2378()
		{
			return Cache[3229] ?? Decode(3229, 47170, 3);
		}

		public static string Text2379()
		{
			return Cache[3230] ?? Decode(3230, 47173, 3);
		}

		public static string Text2380()
		{
			return Cache[3231] ?? Decode(3231, 47176, 3);
		}

		public static string Text2381()
		{
			return Cache[3232] ?? Decode(3232, 47179, 13);
		}

		public static string Text2382()
		{
			return Cache[3233] ?? Decode(3233, 47192, 3);
		}

		public static string Text2383()
		{
			return Cache[3234] ?? Decode(3234, 47195, 3);
		}

		public static string Text2384()
		{
			return Cache[3235] ?? Decode(3235, 47198, 3);
		}

		public static string Text2385()
		{
			return Cache[3236] ?? Decode(3236, 47201, 3);
		}

		public static string Text2386()
		{
			return Cache[3237] ?? Decode(3237, 47204, 3);
		}

		public static string Text2387()
		{
			return Cache[3238] ?? Decode(3238, 47207, 3);
		}

		public static string Text2388()
		{
			return Cache[3239] ?? Decode(3239, 47210, 3);
		}

		public static string Text2389()
		{
			return Cache[3240] ?? Decode(3240, 47213, 3);
		}

		public static string Text2390()
		{
			return Cache[3241] ?? Decode(3241, 47216, 3);
		}

		public static string Text2391()
		{
			return Cache[3242] ?? Decode(3242, 47219, 3);
		}

		/// <summary>
		/// 15 bytes from 47222; Text2393 resumes the 3-byte entries at 47237.
		/// </summary>
		public static string Text2392()
		{
			return Cache[3243] ?? Decode(3243, 47222, 15);
		}

		public static string Text2393()
		{
			return Cache[3244] ?? Decode(3244, 47237, 3);
		}

		public static string Text2394()
		{
			return Cache[3245] ?? Decode(3245, 47240, 3);
		}

		public static string Text2622()
		{
			return Cache[3246] ?? Decode(3246, 47243, 2);
		}

		public static string Text2631()
		{
			return Cache[3247] ?? Decode(3247, 47245, 1);
		}

		/// <summary>
		/// Eleven bytes from 47246 in slot 3248; Text3032 follows at 47257 with twelve bytes.
		/// </summary>
		public static string Text2768()
		{
			return Cache[3248] ?? Decode(3248, 47246, 11);
		}

		public static string Text3032()
		{
			return Cache[3249] ?? Decode(3249, 47257, 12);
		}

		public static string Text3109()
		{
			return Cache[3250] ?? Decode(3250, 47269, 7);
		}

		/// <summary>
		/// Text3117 to Text3135 use only odd numbers in their names, yet their slots run from 3251
		/// to 3260 without a gap. The first five read 9 bytes each from 47276 and the next five
		/// read 8 bytes each from 47321, so Text3138 begins at 47321 + 40 = 47361.
		/// </summary>
		public static string Text3117()
		{
			return Cache[3251] ?? Decode(3251, 47276, 9);
		}

		public static string Text3119()
		{
			return Cache[3252] ?? Decode(3252, 47285, 9);
		}

		public static string Text3121()
		{
			return Cache[3253] ?? Decode(3253, 47294, 9);
		}

		public static string Text3123()
		{
			return Cache[3254] ?? Decode(3254, 47303, 9);
		}

		public static string Text3125()
		{
			return Cache[3255] ?? Decode(3255, 47312, 9);
		}

		public static string Text3127()
		{
			return Cache[3256] ?? Decode(3256, 47321, 8);
		}

		public static string Text3129()
		{
			return Cache[3257] ?? Decode(3257, 47329, 8);
		}

		public static string Text3131()
		{
			return Cache[3258] ?? Decode(3258, 47337, 8);
		}

		public static string Text3133()
		{
			return Cache[3259] ?? Decode(3259, 47345, 8);
		}

		public static string Text3135()
		{
			return Cache[3260] ?? Decode(3260, 47353, 8);
		}

		public static string Text3138()
		{
			return Cache[3261] ?? Decode(3261, 47361, 4);
		}

		public static string Text3179()
		{
			return Cache[3262] ?? Decode(3262, 47365, 3);
		}

		public static string Text3181()
		{
			return Cache[3263] ?? Decode(3263, 47368, 3);
		}

		/// <summary>
		/// Text3198 to Text3200 take 13, 12 and 20 bytes from 47371, so Text3208 starts at 47416.
		/// </summary>
		public static string Text3198()
		{
			return Cache[3264] ?? Decode(3264, 47371, 13);
		}

		public static string Text3199()
		{
			return Cache[3265] ?? Decode(3265, 47384, 12);
		}

		public static string Text3200()
		{
			return Cache[3266] ?? Decode(3266, 47396, 20);
		}

		public static string Text3208()
		{
			return Cache[3267] ?? Decode(3267, 47416, 7);
		}

		public static string Text3223()
		{
			return Cache[3268] ?? Decode(3268, 47423, 7);
		}

		public static string Text3249()
		{
			return Cache[3269] ?? Decode(3269, 47430, 7);
		}

		public static string Text3250()
		{
			return Cache[3270] ?? Decode(3270, 47437, 17);
		}

		public static string Text3251()
		{
			return Cache[3271] ?? Decode(3271, 47454, 9);
		}

		public static string Text3252()
		{
			return Cache[3272] ?? Decode(3272, 47463, 8);
		}

		public static string Text3253()
		{
			return Cache[3273] ?? Decode(3273, 47471, 5);
		}

		public static string Text3254()
		{
			return Cache[3274] ?? Decode(3274, 47476, 31);
		}

		/// <summary>
		/// At 59 bytes, from 47507 to 47565, this is the longest entry from Text1259 onward;
		/// Text3256 starts at 47566.
		/// </summary>
		public static string Text3255()
		{
			return Cache[3275] ?? Decode(3275, 47507, 59);
		}

		public static string Text3256()
		{
			return Cache[3276] ?? Decode(3276, 47566, 17);
		}

		public static string Text3276()
		{
			return Cache[3277] ?? Decode(3277, 47583, 17);
		}

		public static string Text3277()
		{
			return Cache[3278] ?? Decode(3278, 47600, 22);
		}

		public static string Text3278()
		{
			return Cache[3279] ?? Decode(3279, 47622, 15);
		}

		public static string Text3279()
		{
			return Cache[3280] ?? Decode(3280, 47637, 11);
		}

		public static string Text3280()
		{
			return Cache[3281] ?? Decode(3281, 47648, 5);
		}

		public static string Text3281()
		{
			return Cache[3282] ?? Decode(3282, 47653, 1);
		}

		public static string Text3282()
		{
			return Cache[3283] ?? Decode(3283, 47654, 7);
		}

		public static string Text3283()
		{
			return Cache[3284] ?? Decode(3284, 47661, 10);
		}

		public static string Text3284()
		{
			return Cache[3285] ?? Decode(3285, 47671, 12);
		}

		public static string Text3285()
		{
			return Cache[3286] ?? Decode(3286, 47683, 13);
		}

		public static string Text3286()
		{
			return Cache[3287] ?? Decode(3287, 47696, 1);
		}

		public static string Text3287()
		{
			return Cache[3288] ?? Decode(3288, 47697, 4);
		}

		public static string Text3288()
		{
			return Cache[3289] ?? Decode(3289, 47701, 5);
		}

		public static string Text3289()
		{
			return Cache[3290] ?? Decode(3290, 47706, 5);
		}

		public static string Text3290()
		{
			return Cache[3291] ?? Decode(3291, 47711, 7);
		}

		public static string Text3291()
		{
			return Cache[3292] ?? Decode(3292, 47718, 9);
		}

		public static string Text3292()
		{
			return Cache[3293] ?? Decode(3293, 47727, 13);
		}

		public static string Text3293()
		{
			return Cache[3294] ?? Decode(3294, 47740, 5);
		}

		public static string Text3294()
		{
			return Cache[3295] ?? Decode(3295, 47745, 9);
		}

		public static string Text3295()
		{
			return Cache[3296] ?? Decode(3296, 47754, 6);
		}

		public static string Text3296()
		{
			return Cache[3297] ?? Decode(3297, 47760, 11);
		}

		public static string Text3297()
		{
			return Cache[3298] ?? Decode(3298, 47771, 4);
		}

		/// <summary>
		/// 54 bytes from 47775, so Text3324 starts at 47829 and takes slot 3300.
		/// </summary>
		public static string Text3298()
		{
			return Cache[3299] ?? Decode(3299, 47775, 54);
		}

		public static string Text3324()
		{
			return Cache[3300] ?? Decode(3300, 47829, 5);
		}

		public static string Text3325()
		{
			return Cache[3301] ?? Decode(3301, 47834, 4);
		}

		public static string Text3326()
		{
			return Cache[3302] ?? Decode(3302, 47838, 4);
		}

		public static string Text3327()
		{
			return Cache[3303] ?? Decode(3303, 47842, 11);
		}

		public static string Text3328()
		{
			return Cache[3304] ?? Decode(3304, 47853, 11);
		}

		public static string Text3329()
		{
			return Cache[3305] ?? Decode(3305, 47864, 11);
		}

		public static string Text3330()
		{
			return Cache[3306] ?? Decode(3306, 47875, 6);
		}

		/// <summary>
		/// 21 bytes from 47881 in slot 3307; Text3332 continues at 47902.
		/// </summary>
		public static string Text3331()
		{
			return Cache[3307] ?? Decode(3307, 47881, 21);
		}

		public static string Text3332()
		{
			return Cache[3308] ?? Decode(3308, 47902, 13);
		}

		public static string Text3333()
		{
			return Cache[3309] ?? Decode(3309, 47915, 5);
		}

		public static string Text3334()
		{
			return Cache[3310] ?? Decode(3310, 47920, 7);
		}

		public static string Text3335()
		{
			return Cache[3311] ?? Decode(3311, 47927, 22);
		}

		public static string Text3336()
		{
			return Cache[3312] ?? Decode(3312, 47949, 4);
		}

		public static string Text3337()
		{
			return Cache[3313] ?? Decode(3313, 47953, 14);
		}

		public static string Text3370()
		{
			return Cache[3314] ?? Decode(3314, 47967, 20);
		}

		/// <summary>
		/// Text3400, Text3402 and Text3404 use even numbers with gaps in their names, while their
		/// slots run 3315, 3316 and 3317 at offsets 47987, 47997 and 48007.
		/// </summary>
		public static string Text3400()
		{
			return Cache[3315] ?? Decode(3315, 47987, 10);
		}

		public static string Text3402()
		{
			return Cache[3316] ?? Decode(3316, 47997, 10);
		}

		public static string Text3404()
		{
			return Cache[3317] ?? Decode(3317, 48007, 9);
		}

		public static string Text3408()
		{
			return Cache[3318] ?? Decode(3318, 48016, 13);
		}

		public static string Text3409()
		{
			return Cache[3319] ?? Decode(3319, 48029, 17);
		}

		public static string Text3537()
		{
			return Cache[3320] ?? Decode(3320, 48046, 8);
		}

		/// <summary>
		/// 25 bytes from 48054. From here through Text3655, several entries of 22 to 40 bytes are
		/// separated by single-byte ones such as Text3646, Text3649 and Text3653.
		/// </summary>
		public static string Text3627()
		{
			return Cache[3321] ?? Decode(3321, 48054, 25);
		}

		public static string Text3628()
		{
			return Cache[3322] ?? Decode(3322, 48079, 2);
		}

		public static string Text3629()
		{
			return Cache[3323] ?? Decode(3323, 48081, 13);
		}

		public static string Text3630()
		{
			return Cache[3324] ?? Decode(3324, 48094, 28);
		}

		public static string Text3634()
		{
			return Cache[3325] ?? Decode(3325, 48122, 24);
		}

		public static string Text3636()
		{
			return Cache[3326] ?? Decode(3326, 48146, 31);
		}

		public static string Text3637()
		{
			return Cache[3327] ?? Decode(3327, 48177, 22);
		}

		public static string Text3639()
		{
			return Cache[3328] ?? Decode(3328, 48199, 36);
		}

		public static string Text3640()
		{
			return Cache[3329] ?? Decode(3329, 48235, 23);
		}

		public static string Text3641()
		{
			return Cache[3330] ?? Decode(3330, 48258, 36);
		}

		public static string Text3642()
		{
			return Cache[3331] ?? Decode(3331, 48294, 29);
		}

		public static string Text3646()
		{
			return Cache[3332] ?? Decode(3332, 48323, 1);
		}

		public static string Text3647()
		{
			return Cache[3333] ?? Decode(3333, 48324, 35);
		}

		public static string Text3648()
		{
			return Cache[3334] ?? Decode(3334, 48359, 28);
		}

		public static string Text3649()
		{
			return Cache[3335] ?? Decode(3335, 48387, 1);
		}

		/// <summary>
		/// 40 bytes from 48388, ending at 48427; Text3651 begins at 48428.
		/// </summary>
		public static string Text3650()
		{
			return Cache[3336] ?? Decode(3336, 48388, 40);
		}

		public static string Text3651()
		{
			return Cache[3337] ?? Decode(3337, 48428, 34);
		}

		public static string Text3652()
		{
			return Cache[3338] ?? Decode(3338, 48462, 32);
		}

		public static string Text3653()
		{
			return Cache[3339] ?? Decode(3339, 48494, 1);
		}

		public static string Text3654()
		{
			return Cache[3340] ?? Decode(3340, 48495, 33);
		}

		public static string Text3655()
		{
			return Cache[3341] ?? Decode(3341, 48528, 34);
		}

		public static string Text3656()
		{
			return Cache[3342] ?? Decode(3342, 48562, 6);
		}

		public static string Text3657()
		{
			return Cache[3343] ?? Decode(3343, 48568, 10);
		}

		public static string Text3658()
		{
			return Cache[3344] ?? Decode(3344, 48578, 7);
		}

		public static string Text3659()
		{
			return Cache[3345] ?? Decode(3345, 48585, 7);
		}

		public static string Text3660()
		{
			return Cache[3346] ?? Decode(3346, 48592, 7);
		}

		public static string Text3661()
		{
			return Cache[3347] ?? Decode(3347, 48599, 13);
		}

		public static string Text3662()
		{
			return Cache[3348] ?? Decode(3348, 48612, 9);
		}

		public static string Text3663()
		{
			return Cache[3349] ?? Decode(3349, 48621, 7);
		}

		/// <summary>
		/// Three bytes at 48628 in slot 3350, followed by Text3718 with four bytes at 48631.
		/// </summary>
		public static string Text3717()
		{
			return Cache[3350] ?? Decode(3350, 48628, 3);
		}

		public static string Text3718()
		{
			return Cache[3351] ?? Decode(3351, 48631, 4);
		}

		public static string Text3719()
		{
			return Cache[3352] ?? Decode(3352, 48635, 9);
		}

		public static string Text3720()
		{
			return Cache[3353] ?? Decode(3353, 48644, 10);
		}

		/// <summary>
		/// Text3721 to Text3726 are six 13-byte entries from 48654 covering 78 bytes, so Text3727
		/// starts at 48732.
		/// </summary>
		public static string Text3721()
		{
			return Cache[3354] ?? Decode(3354, 48654, 13);
		}

		public static string Text3722()
		{
			return Cache[3355] ?? Decode(3355, 48667, 13);
		}

		public static string Text3723()
		{
			return Cache[3356] ?? Decode(3356, 48680, 13);
		}

		public static string Text3724()
		{
			return Cache[3357] ?? Decode(3357, 48693, 13);
		}

		public static string Text3725()
		{
			return Cache[3358] ?? Decode(3358, 48706, 13);
		}

		public static string Text3726()
		{
			return Cache[3359] ?? Decode(3359, 48719, 13);
		}

		public static string Text3727()
		{
			return Cache[3360] ?? Decode(3360, 48732, 9);
		}

		public static string Text3728()
		{
			return Cache[3361] ?? Decode(3361, 48741, 9);
		}

		public static string Text3729()
		{
			return Cache[3362] ?? Decode(3362, 48750, 9);
		}

		public static string Text3730()
		{
			return Cache[3363] ?? Decode(3363, 48759, 7);
		}

		public static string Text3731()
		{
			return Cache[3364] ?? Decode(3364, 48766, 6);
		}

		/// <summary>
		/// Starts a group of longer entries, 15 to 34 bytes each, in slots 3365 to 3375 from byte
		/// 48772; its own 24 bytes put Text3884 at 48796.
		/// </summary>
		public static string Text3883()
		{
			return Cache[3365] ?? Decode(3365, 48772, 24);
		}

		/// <summary>
		/// 32 bytes from 48796, so Text3885 begins at 48828.
		/// </summary>
		public static string Text3884()
		{
			return Cache[3366] ?? Decode(3366, 48796, 32);
		}

		public static string Text3885()
		{
			return Cache[3367] ?? Decode(3367, 48828, 25);
		}

		public static string Text3886()
		{
			return Cache[3368] ?? Decode(3368, 48853, 26);
		}

		public static string Text3887()
		{
			return Cache[3369] ?? Decode(3369, 48879, 29);
		}

		public static string Text3888()
		{
			return Cache[3370] ?? Decode(3370, 48908, 32);
		}

		public static string Text3889()
		{
			return Cache[3371] ?? Decode(3371, 48940, 34);
		}

		public static string Text3890()
		{
			return Cache[3372] ?? Decode(3372, 48974, 19);
		}

		public static string Text3891()
		{
			return Cache[3373] ?? Decode(3373, 48993, 25);
		}

		public static string Text3892()
		{
			return Cache[3374] ?? Decode(3374, 49018, 15);
		}

		/// <summary>
		/// Slot 3375 covers bytes 49033 to 49050. The static constructor must therefore produce at
		/// least 3376 slots and at least 49051 bytes, or this accessor throws from the Cache
		/// indexing or from GetString.
		/// </summary>
		public static string Text3893()
		{
			return Cache[3375] ?? Decode(3375, 49033, 18);
		}
	}
}
