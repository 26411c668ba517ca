/*
 * Returns fixed strings through parameterless static methods. Each one reads one slot of the
 * shared Cache and, only when that slot is null, calls Decode with three integer constants. The
 * first constant matches the slot number, and the other two run in sequence: a call's second
 * argument is the previous call's second plus third, so (12110, 4) is followed by 12114.
 * LookupString845 to LookupString1250 read the slot of the same number; later names part ways with
 * their slots. Nothing here writes to Cache.
 */
namespace Resources
{
    internal partial class StringTable
    {
        /// <summary>
        /// Slot 845 is checked first. A non-null entry is returned as it is, and the call
        /// Decode(845, 12110, 4) is never evaluated, because ?? only computes its right side when
        /// the left side is null. The first Decode argument repeats the slot number, so a change to
        /// one must be copied to the other, or the fallback would answer for a different slot than
        /// the one checked.
        /// </summary>
        public static string LookupString845() => 
            Cache[845] ?? Decode(845, 12110, 4);

        /// <summary>
        /// Continues the sequence that slot 845 starts: 12110 plus 4 gives 12114, this call's
        /// second argument. With 29 as the third argument, the next call has to start at 12114 + 29
        /// = 12143, and slot 847 passes exactly that value.
        /// </summary>
        public static string LookupString846() => 
            Cache[846] ?? Decode(846, 12114, 29);

        /// <summary>
        /// Slots 845 to 850 alternate a third argument of 4 with one of 29, giving three
        /// back-to-back pairs that start at 12110, 12143 and 12176. If the 4 here became 5, this
        /// span would reach 12148, one past the 12147 where slot 848 begins.
        /// </summary>
        public static string LookupString847() => 
            Cache[847] ?? Decode(847, 12143, 4);

        /// <summary>
        /// A miss on slot 848 evaluates Decode(848, 12147, 29). If Decode returns null, ?? hands
        /// that null straight to the caller. This method stores nothing, so a later call finds the
        /// slot as it was, unless other code has set it.
        /// </summary>
        public static string LookupString848() => 
            Cache[848] ?? Decode(848, 12147, 29);

        public static string LookupString849() => 
            Cache[849] ?? Decode(849, 12176, 4);

        /// <summary>
        /// Closes the run of 4 and 29 pairs: 12180 + 29 = 12209, the value where slot 851 starts,
        /// now with a third argument of 2 instead of 4.
        /// </summary>
        public static string LookupString850() => 
            Cache[850] ?? Decode(850, 12180, 29);

        /// <summary>
        /// From slot 851 the short entries drop to 2 and the long ones to 27. So 12209 + 2 = 12211
        /// for slot 852, then 12211 + 27 = 12238 for slot 853. The sequence never restarts, so the
        /// pair here depends on every call before it.
        /// </summary>
        public static string LookupString851() => 
            Cache[851] ?? Decode(851, 12209, 2);

        public static string LookupString852() => 
            Cache[852] ?? Decode(852, 12211, 27);

        /// <summary>
        /// Like every method here, this one takes no arguments and has an expression body. Its
        /// whole behaviour is one ?? expression: read Cache[853], return it when it is not null,
        /// otherwise return Decode(853, 12238, 2).
        /// </summary>
        public static string LookupString853() => 
            Cache[853] ?? Decode(853, 12238, 2);

        public static string LookupString854() => 
            Cache[854] ?? Decode(854, 12240, 27);

        public static string LookupString855() => 
            Cache[855] ?? Decode(855, 12267, 2);

        public static string LookupString856() => 
            Cache[856] ?? Decode(856, 12269, 27);

        /// <summary>
        /// The third argument rises to 3 here, and its partner at slot 858 to 28, yet the chain
        /// still holds: 12296 + 3 = 12299, and 12299 + 28 = 12327, the value that slot 859 passes.
        /// </summary>
        public static string LookupString857() => 
            Cache[857] ?? Decode(857, 12296, 3);

        /// <summary>
        /// Slot 858 takes 28 from 12299. Had it kept the 27 of the slots before it, slot 859 would
        /// need to start at 12326 rather than the 12327 it passes.
        /// </summary>
        public static string LookupString858() => 
            Cache[858] ?? Decode(858, 12299, 28);

        public static string LookupString859() => 
            Cache[859] ?? Decode(859, 12327, 2);

        public static string LookupString860() => 
            Cache[860] ?? Decode(860, 12329, 27);

        public static string LookupString861() => 
            Cache[861] ?? Decode(861, 12356, 2);

        public static string LookupString862() => 
            Cache[862] ?? Decode(862, 12358, 27);

        public static string LookupString863() => 
            Cache[863] ?? Decode(863, 12385, 2);

        public static string LookupString864() => 
            Cache[864] ?? Decode(864, 12387, 27);

        /// <summary>
        /// Slot 865 returns to a 3 and 28 pair. 12414 + 3 = 12417 for slot 866, whose span of 28
        /// ends at 12445, the start that slot 867 passes.
        /// </summary>
        public static string LookupString865() => 
            Cache[865] ?? Decode(865, 12414, 3);

        public static string LookupString866() => 
            Cache[866] ?? Decode(866, 12417, 28);

        public static string LookupString867() => 
            Cache[867] ?? Decode(867, 12445, 3);

        /// <summary>
        /// The long entry of this pair is 26, not 27 or 28, and 12448 + 26 = 12474 matches slot
        /// 869. Pair sizes vary from one pair to the next, so no fixed stride can be assumed when
        /// working out a neighbour's arguments.
        /// </summary>
        public static string LookupString868() => 
            Cache[868] ?? Decode(868, 12448, 26);

        public static string LookupString869() => 
            Cache[869] ?? Decode(869, 12474, 3);

        public static string LookupString870() => 
            Cache[870] ?? Decode(870, 12477, 26);

        public static string LookupString871() => 
            Cache[871] ?? Decode(871, 12503, 3);

        public static string LookupString872() => 
            Cache[872] ?? Decode(872, 12506, 26);

        public static string LookupString873() => 
            Cache[873] ?? Decode(873, 12532, 3);

        public static string LookupString874() => 
            Cache[874] ?? Decode(874, 12535, 27);

        public static string LookupString875() => 
            Cache[875] ?? Decode(875, 12562, 3);

        /// <summary>
        /// Starts at 12535 + 27 = 12565, the end of slot 874's span, and reaches 12565 + 29 =
        /// 12594, where slot 877 begins.
        /// </summary>
        public static string LookupString876() => 
            Cache[876] ?? Decode(876, 12565, 29);

        public static string LookupString877() => 
            Cache[877] ?? Decode(877, 12594, 3);

        public static string LookupString878() => 
            Cache[878] ?? Decode(878, 12597, 26);

        public static string LookupString879() => 
            Cache[879] ?? Decode(879, 12623, 3);

        public static string LookupString880() => 
            Cache[880] ?? Decode(880, 12626, 27);

        public static string LookupString881() => 
            Cache[881] ?? Decode(881, 12653, 3);

        public static string LookupString882() => 
            Cache[882] ?? Decode(882, 12656, 28);

        public static string LookupString883() => 
            Cache[883] ?? Decode(883, 12684, 3);

        public static string LookupString884() => 
            Cache[884] ?? Decode(884, 12687, 26);

        public static string LookupString885() => 
            Cache[885] ?? Decode(885, 12713, 3);

        public static string LookupString886() => 
            Cache[886] ?? Decode(886, 12716, 27);

        /// <summary>
        /// The last short entry of the paired stretch. Slot 887 passes 4 and is followed by slot
        /// 888 at 12747, which passes 34, the largest third argument up to that point.
        /// </summary>
        public static string LookupString887() => 
            Cache[887] ?? Decode(887, 12743, 4);

        /// <summary>
        /// 12747 + 34 = 12781, where slot 889 starts. After this slot the alternation of short and
        /// long entries stops; from 889 to 913 the third arguments lie between 6 and 14 with no
        /// fixed pattern.
        /// </summary>
        public static string LookupString888() => 
            Cache[888] ?? Decode(888, 12747, 34);

        /// <summary>
        /// Slot 889 opens that irregular stretch with 9 from 12781. The next call starts at 12790,
        /// and the same addition links each later call in the stretch.
        /// </summary>
        public static string LookupString889() => 
            Cache[889] ?? Decode(889, 12781, 9);

        public static string LookupString890() => 
            Cache[890] ?? Decode(890, 12790, 7);

        public static string LookupString891() => 
            Cache[891] ?? Decode(891, 12797, 9);

        /// <summary>
        /// Slot 892 runs from 12806 up to 12820 (12806 + 14), which is slot 893's second argument.
        /// Each neighbour's start comes from this sum, so a wrong third argument here would show up
        /// as a mismatch with 12820 in the next method.
        /// </summary>
        public static string LookupString892() => 
            Cache[892] ?? Decode(892, 12806, 14);

        public static string LookupString893() => 
            Cache[893] ?? Decode(893, 12820, 13);

        public static string LookupString894() => 
            Cache[894] ?? Decode(894, 12833, 8);

        public static string LookupString895() => 
            Cache[895] ?? Decode(895, 12841, 8);

        public static string LookupString896() => 
            Cache[896] ?? Decode(896, 12849, 7);

        public static string LookupString897() => 
            Cache[897] ?? Decode(897, 12856, 11);

        public static string LookupString898() => 
            Cache[898] ?? Decode(898, 12867, 10);

        public static string LookupString899() => 
            Cache[899] ?? Decode(899, 12877, 9);

        public static string LookupString900() => 
            Cache[900] ?? Decode(900, 12886, 7);

        /// <summary>
        /// Reads Cache[901]. When that slot holds a string, the constants 12893 and 9 are never
        /// touched, so a cached call and an uncached call read the same slot and differ only in
        /// whether Decode runs.
        /// </summary>
        public static string LookupString901() => 
            Cache[901] ?? Decode(901, 12893, 9);

        public static string LookupString902() => 
            Cache[902] ?? Decode(902, 12902, 7);

        public static string LookupString903() => 
            Cache[903] ?? Decode(903, 12909, 10);

        public static string LookupString904() => 
            Cache[904] ?? Decode(904, 12919, 8);

        public static string LookupString905() => 
            Cache[905] ?? Decode(905, 12927, 10);

        public static string LookupString906() => 
            Cache[906] ?? Decode(906, 12937, 9);

        public static string LookupString907() => 
            Cache[907] ?? Decode(907, 12946, 8);

        public static string LookupString908() => 
            Cache[908] ?? Decode(908, 12954, 13);

        public static string LookupString909() => 
            Cache[909] ?? Decode(909, 12967, 7);

        public static string LookupString910() => 
            Cache[910] ?? Decode(910, 12974, 7);

        public static string LookupString911() => 
            Cache[911] ?? Decode(911, 12981, 6);

        public static string LookupString912() => 
            Cache[912] ?? Decode(912, 12987, 10);

        public static string LookupString913() => 
            Cache[913] ?? Decode(913, 12997, 8);

        /// <summary>
        /// From slot 914 to slot 924 every even slot passes 3: 914 at 13005, 916 at 13018, 918 at
        /// 13030, 920 at 13038, 922 at 13048 and 924 at 13062. Each start is the previous even
        /// start plus 3 plus the odd slot's length, for example 13008 + 10 = 13018.
        /// </summary>
        public static string LookupString914() => 
            Cache[914] ?? Decode(914, 13005, 3);

        public static string LookupString915() => 
            Cache[915] ?? Decode(915, 13008, 10);

        public static string LookupString916() => 
            Cache[916] ?? Decode(916, 13018, 3);

        public static string LookupString917() => 
            Cache[917] ?? Decode(917, 13021, 9);

        public static string LookupString918() => 
            Cache[918] ?? Decode(918, 13030, 3);

        public static string LookupString919() => 
            Cache[919] ?? Decode(919, 13033, 5);

        public static string LookupString920() => 
            Cache[920] ?? Decode(920, 13038, 3);

        public static string LookupString921() => 
            Cache[921] ?? Decode(921, 13041, 7);

        public static string LookupString922() => 
            Cache[922] ?? Decode(922, 13048, 3);

        public static string LookupString923() => 
            Cache[923] ?? Decode(923, 13051, 11);

        public static string LookupString924() => 
            Cache[924] ?? Decode(924, 13062, 3);

        /// <summary>
        /// Breaks the every-other pattern: slots 924 and 925 both pass 3, at 13062 and 13065, and
        /// slot 926 then takes 15 from 13068. Counting backwards from a later start means adding
        /// each actual third argument, not assuming pairs.
        /// </summary>
        public static string LookupString925() => 
            Cache[925] ?? Decode(925, 13065, 3);

        public static string LookupString926() => 
            Cache[926] ?? Decode(926, 13068, 15);

        public static string LookupString927() => 
            Cache[927] ?? Decode(927, 13083, 3);

        public static string LookupString928() => 
            Cache[928] ?? Decode(928, 13086, 4);

        public static string LookupString929() => 
            Cache[929] ?? Decode(929, 13090, 9);

        public static string LookupString930() => 
            Cache[930] ?? Decode(930, 13099, 10);

        /// <summary>
        /// Slot 931 passes 16, running from 13109 to 13125; 13109 is 13099 + 10 from slot 930.
        /// Cache[931] and Decode(931, ...) must keep the same number, or the fallback would not
        /// belong to the slot that was checked.
        /// </summary>
        public static string LookupString931() => 
            Cache[931] ?? Decode(931, 13109, 16);

        public static string LookupString932() => 
            Cache[932] ?? Decode(932, 13125, 10);

        public static string LookupString933() => 
            Cache[933] ?? Decode(933, 13135, 9);

        public static string LookupString934() => 
            Cache[934] ?? Decode(934, 13144, 3);

        public static string LookupString935() => 
            Cache[935] ?? Decode(935, 13147, 15);

        public static string LookupString936() => 
            Cache[936] ?? Decode(936, 13162, 3);

        /// <summary>
        /// Slots 936 to 943 swing between 3 or 4 and values around twenty. Here 13165 + 23 = 13188
        /// is the start of slot 938, which passes 4, and 13192 follows for slot 939.
        /// </summary>
        public static string LookupString937() => 
            Cache[937] ?? Decode(937, 13165, 23);

        public static string LookupString938() => 
            Cache[938] ?? Decode(938, 13188, 4);

        public static string LookupString939() => 
            Cache[939] ?? Decode(939, 13192, 22);

        public static string LookupString940() => 
            Cache[940] ?? Decode(940, 13214, 4);

        public static string LookupString941() => 
            Cache[941] ?? Decode(941, 13218, 22);

        public static string LookupString942() => 
            Cache[942] ?? Decode(942, 13240, 4);

        /// <summary>
        /// 13244 + 19 = 13263 feeds slot 944. From 944 through 959 each even slot passes 3 and each
        /// odd slot between 7 and 9, so the pairs start close together: 13263, 13274, 13285, 13296
        /// and so on.
        /// </summary>
        public static string LookupString943() => 
            Cache[943] ?? Decode(943, 13244, 19);

        public static string LookupString944() => 
            Cache[944] ?? Decode(944, 13263, 3);

        public static string LookupString945() => 
            Cache[945] ?? Decode(945, 13266, 8);

        public static string LookupString946() => 
            Cache[946] ?? Decode(946, 13274, 3);

        public static string LookupString947() => 
            Cache[947] ?? Decode(947, 13277, 8);

        public static string LookupString948() => 
            Cache[948] ?? Decode(948, 13285, 3);

        public static string LookupString949() => 
            Cache[949] ?? Decode(949, 13288, 8);

        public static string LookupString950() => 
            Cache[950] ?? Decode(950, 13296, 3);

        public static string LookupString951() => 
            Cache[951] ?? Decode(951, 13299, 9);

        public static string LookupString952() => 
            Cache[952] ?? Decode(952, 13308, 3);

        public static string LookupString953() => 
            Cache[953] ?? Decode(953, 13311, 7);

        public static string LookupString954() => 
            Cache[954] ?? Decode(954, 13318, 3);

        public static string LookupString955() => 
            Cache[955] ?? Decode(955, 13321, 7);

        public static string LookupString956() => 
            Cache[956] ?? Decode(956, 13328, 3);

        public static string LookupString957() => 
            Cache[957] ?? Decode(957, 13331, 7);

        public static string LookupString958() => 
            Cache[958] ?? Decode(958, 13338, 3);

        public static string LookupString959() => 
            Cache[959] ?? Decode(959, 13341, 8);

        public static string LookupString960() => 
            Cache[960] ?? Decode(960, 13349, 3);

        /// <summary>
        /// Slot 961 leaves the 7 to 9 band with 17, so the spacing jumps: slot 962 starts at 13352
        /// + 17 = 13369 instead of about ten values later.
        /// </summary>
        public static string LookupString961() => 
            Cache[961] ?? Decode(961, 13352, 17);

        public static string LookupString962() => 
            Cache[962] ?? Decode(962, 13369, 3);

        public static string LookupString963() => 
            Cache[963] ?? Decode(963, 13372, 21);

        public static string LookupString964() => 
            Cache[964] ?? Decode(964, 13393, 3);

        public static string LookupString965() => 
            Cache[965] ?? Decode(965, 13396, 7);

        /// <summary>
        /// After slot 965 (13396 + 7 = 13403), slots 966 to 970 each pass 3, so their second
        /// arguments step evenly: 13403, 13406, 13409, 13412, 13415.
        /// </summary>
        public static string LookupString966() => 
            Cache[966] ?? Decode(966, 13403, 3);

        public static string LookupString967() => 
            Cache[967] ?? Decode(967, 13406, 3);

        public static string LookupString968() => 
            Cache[968] ?? Decode(968, 13409, 3);

        public static string LookupString969() => 
            Cache[969] ?? Decode(969, 13412, 3);

        public static string LookupString970() => 
            Cache[970] ?? Decode(970, 13415, 3);

        /// <summary>
        /// Slot 971 begins where the five slots of 3 end, at 13415 + 3 = 13418, and passes 10.
        /// Slots 972 to 974 then each take 4, starting at 13428.
        /// </summary>
        public static string LookupString971() => 
            Cache[971] ?? Decode(971, 13418, 10);

        public static string LookupString972() => 
            Cache[972] ?? Decode(972, 13428, 4);

        public static string LookupString973() => 
            Cache[973] ?? Decode(973, 13432, 4);

        public static string LookupString974() => 
            Cache[974] ?? Decode(974, 13436, 4);

        public static string LookupString975() => 
            Cache[975] ?? Decode(975, 13440, 10);

        public static string LookupString976() => 
            Cache[976] ?? Decode(976, 13450, 4);

        /// <summary>
        /// Reads slot 977 and, on a null, gives Decode 13454 and 14. Those sum to 13468, the value
        /// slot 978 passes, while slot 976 reached 13454 as 13450 + 4.
        /// </summary>
        public static string LookupString977() => 
            Cache[977] ?? Decode(977, 13454, 14);

        public static string LookupString978() => 
            Cache[978] ?? Decode(978, 13468, 4);

        public static string LookupString979() => 
            Cache[979] ?? Decode(979, 13472, 15);

        public static string LookupString980() => 
            Cache[980] ?? Decode(980, 13487, 6);

        public static string LookupString981() => 
            Cache[981] ?? Decode(981, 13493, 13);

        public static string LookupString982() => 
            Cache[982] ?? Decode(982, 13506, 4);

        public static string LookupString983() => 
            Cache[983] ?? Decode(983, 13510, 12);

        public static string LookupString984() => 
            Cache[984] ?? Decode(984, 13522, 4);

        public static string LookupString985() => 
            Cache[985] ?? Decode(985, 13526, 10);

        public static string LookupString986() => 
            Cache[986] ?? Decode(986, 13536, 4);

        public static string LookupString987() => 
            Cache[987] ?? Decode(987, 13540, 12);

        public static string LookupString988() => 
            Cache[988] ?? Decode(988, 13552, 4);

        public static string LookupString989() => 
            Cache[989] ?? Decode(989, 13556, 10);

        public static string LookupString990() => 
            Cache[990] ?? Decode(990, 13566, 4);

        /// <summary>
        /// At 20, slot 991 shares the largest third argument among slots 971 to 1000 with slot 998
        /// only. It spans 13570 to 13590.
        /// </summary>
        public static string LookupString991() => 
            Cache[991] ?? Decode(991, 13570, 20);

        public static string LookupString992() => 
            Cache[992] ?? Decode(992, 13590, 6);

        public static string LookupString993() => 
            Cache[993] ?? Decode(993, 13596, 6);

        public static string LookupString994() => 
            Cache[994] ?? Decode(994, 13602, 13);

        public static string LookupString995() => 
            Cache[995] ?? Decode(995, 13615, 6);

        public static string LookupString996() => 
            Cache[996] ?? Decode(996, 13621, 12);

        public static string LookupString997() => 
            Cache[997] ?? Decode(997, 13633, 6);

        public static string LookupString998() => 
            Cache[998] ?? Decode(998, 13639, 20);

        public static string LookupString999() => 
            Cache[999] ?? Decode(999, 13659, 6);

        /// <summary>
        /// Ends at 13665 + 15 = 13680. Slot 1001 then passes 6, the short value that every odd slot
        /// from 993 to 1007 uses.
        /// </summary>
        public static string LookupString1000() => 
            Cache[1000] ?? Decode(1000, 13665, 15);

        public static string LookupString1001() => 
            Cache[1001] ?? Decode(1001, 13680, 6);

        public static string LookupString1002() => 
            Cache[1002] ?? Decode(1002, 13686, 14);

        public static string LookupString1003() => 
            Cache[1003] ?? Decode(1003, 13700, 6);

        public static string LookupString1004() => 
            Cache[1004] ?? Decode(1004, 13706, 11);

        public static string LookupString1005() => 
            Cache[1005] ?? Decode(1005, 13717, 6);

        public static string LookupString1006() => 
            Cache[1006] ?? Decode(1006, 13723, 14);

        public static string LookupString1007() => 
            Cache[1007] ?? Decode(1007, 13737, 6);

        public static string LookupString1008() => 
            Cache[1008] ?? Decode(1008, 13743, 14);

        public static string LookupString1009() => 
            Cache[1009] ?? Decode(1009, 13757, 7);

        public static string LookupString1010() => 
            Cache[1010] ?? Decode(1010, 13764, 11);

        public static string LookupString1011() => 
            Cache[1011] ?? Decode(1011, 13775, 6);

        /// <summary>
        /// 13781 comes from 13775 + 6 at slot 1011. Adding this call's 16 gives 13797 for slot
        /// 1013, and from there each odd slot up to 1033 passes 7.
        /// </summary>
        public static string LookupString1012() => 
            Cache[1012] ?? Decode(1012, 13781, 16);

        public static string LookupString1013() => 
            Cache[1013] ?? Decode(1013, 13797, 7);

        public static string LookupString1014() => 
            Cache[1014] ?? Decode(1014, 13804, 13);

        public static string LookupString1015() => 
            Cache[1015] ?? Decode(1015, 13817, 7);

        public static string LookupString1016() => 
            Cache[1016] ?? Decode(1016, 13824, 6);

        public static string LookupString1017() => 
            Cache[1017] ?? Decode(1017, 13830, 7);

        public static string LookupString1018() => 
            Cache[1018] ?? Decode(1018, 13837, 14);

        public static string LookupString1019() => 
            Cache[1019] ?? Decode(1019, 13851, 7);

        public static string LookupString1020() => 
            Cache[1020] ?? Decode(1020, 13858, 19);

        public static string LookupString1021() => 
            Cache[1021] ?? Decode(1021, 13877, 7);

        /// <summary>
        /// Slot 1022 is an even slot that also passes 7, so slots 1021, 1022 and 1023 all step by
        /// 7: 13877, 13884, 13891.
        /// </summary>
        public static string LookupString1022() => 
            Cache[1022] ?? Decode(1022, 13884, 7);

        public static string LookupString1023() => 
            Cache[1023] ?? Decode(1023, 13891, 7);

        public static string LookupString1024() => 
            Cache[1024] ?? Decode(1024, 13898, 11);

        public static string LookupString1025() => 
            Cache[1025] ?? Decode(1025, 13909, 7);

        public static string LookupString1026() => 
            Cache[1026] ?? Decode(1026, 13916, 12);

        public static string LookupString1027() => 
            Cache[1027] ?? Decode(1027, 13928, 7);

        public static string LookupString1028() => 
            Cache[1028] ?? Decode(1028, 13935, 12);

        public static string LookupString1029() => 
            Cache[1029] ?? Decode(1029, 13947, 7);

        public static string LookupString1030() => 
            Cache[1030] ?? Decode(1030, 13954, 8);

        public static string LookupString1031() => 
            Cache[1031] ?? Decode(1031, 13962, 7);

        public static string LookupString1032() => 
            Cache[1032] ?? Decode(1032, 13969, 8);

        public static string LookupString1033() => 
            Cache[1033] ?? Decode(1033, 13977, 7);

        public static string LookupString1034() => 
            Cache[1034] ?? Decode(1034, 13984, 13);

        /// <summary>
        /// On odd slots from 1035 to 1045 the short value drops to 4. Here 13997 + 4 = 14001, and
        /// slot 1036 then spans 16 up to 14017.
        /// </summary>
        public static string LookupString1035() => 
            Cache[1035] ?? Decode(1035, 13997, 4);

        public static string LookupString1036() => 
            Cache[1036] ?? Decode(1036, 14001, 16);

        public static string LookupString1037() => 
            Cache[1037] ?? Decode(1037, 14017, 4);

        public static string LookupString1038() => 
            Cache[1038] ?? Decode(1038, 14021, 13);

        public static string LookupString1039() => 
            Cache[1039] ?? Decode(1039, 14034, 4);

        public static string LookupString1040() => 
            Cache[1040] ?? Decode(1040, 14038, 20);

        public static string LookupString1041() => 
            Cache[1041] ?? Decode(1041, 14058, 4);

        public static string LookupString1042() => 
            Cache[1042] ?? Decode(1042, 14062, 17);

        public static string LookupString1043() => 
            Cache[1043] ?? Decode(1043, 14079, 4);

        public static string LookupString1044() => 
            Cache[1044] ?? Decode(1044, 14083, 14);

        public static string LookupString1045() => 
            Cache[1045] ?? Decode(1045, 14097, 4);

        public static string LookupString1046() => 
            Cache[1046] ?? Decode(1046, 14101, 17);

        /// <summary>
        /// Slot 1047 starts a run of odd slots passing 3 that lasts until slot 1063; here 14118 + 3
        /// = 14121 for slot 1048. Its own start is 14101 + 17 from slot 1046.
        /// </summary>
        public static string LookupString1047() => 
            Cache[1047] ?? Decode(1047, 14118, 3);

        public static string LookupString1048() => 
            Cache[1048] ?? Decode(1048, 14121, 12);

        public static string LookupString1049() => 
            Cache[1049] ?? Decode(1049, 14133, 3);

        public static string LookupString1050() => 
            Cache[1050] ?? Decode(1050, 14136, 19);

        public static string LookupString1051() => 
            Cache[1051] ?? Decode(1051, 14155, 3);

        public static string LookupString1052() => 
            Cache[1052] ?? Decode(1052, 14158, 17);

        public static string LookupString1053() => 
            Cache[1053] ?? Decode(1053, 14175, 3);

        public static string LookupString1054() => 
            Cache[1054] ?? Decode(1054, 14178, 11);

        public static string LookupString1055() => 
            Cache[1055] ?? Decode(1055, 14189, 3);

        public static string LookupString1056() => 
            Cache[1056] ?? Decode(1056, 14192, 13);

        public static string LookupString1057() => 
            Cache[1057] ?? Decode(1057, 14205, 3);

        /// <summary>
        /// With 21, this is the widest span among the even slots from 1048 to 1064. It takes the
        /// sequence from 14208 to 14229, the start of slot 1059.
        /// </summary>
        public static string LookupString1058() => 
            Cache[1058] ?? Decode(1058, 14208, 21);

        public static string LookupString1059() => 
            Cache[1059] ?? Decode(1059, 14229, 3);

        public static string LookupString1060() => 
            Cache[1060] ?? Decode(1060, 14232, 5);

        public static string LookupString1061() => 
            Cache[1061] ?? Decode(1061, 14237, 3);

        public static string LookupString1062() => 
            Cache[1062] ?? Decode(1062, 14240, 8);

        public static string LookupString1063() => 
            Cache[1063] ?? Decode(1063, 14248, 3);

        public static string LookupString1064() => 
            Cache[1064] ?? Decode(1064, 14251, 16);

        public static string LookupString1065() => 
            Cache[1065] ?? Decode(1065, 14267, 4);

        public static string LookupString1066() => 
            Cache[1066] ?? Decode(1066, 14271, 18);

        public static string LookupString1067() => 
            Cache[1067] ?? Decode(1067, 14289, 4);

        public static string LookupString1068() => 
            Cache[1068] ?? Decode(1068, 14293, 18);

        public static string LookupString1069() => 
            Cache[1069] ?? Decode(1069, 14311, 4);

        public static string LookupString1070() => 
            Cache[1070] ?? Decode(1070, 14315, 15);

        public static string LookupString1071() => 
            Cache[1071] ?? Decode(1071, 14330, 4);

        public static string LookupString1072() => 
            Cache[1072] ?? Decode(1072, 14334, 19);

        public static string LookupString1073() => 
            Cache[1073] ?? Decode(1073, 14353, 4);

        public static string LookupString1074() => 
            Cache[1074] ?? Decode(1074, 14357, 16);

        public static string LookupString1075() => 
            Cache[1075] ?? Decode(1075, 14373, 4);

        public static string LookupString1076() => 
            Cache[1076] ?? Decode(1076, 14377, 19);

        public static string LookupString1077() => 
            Cache[1077] ?? Decode(1077, 14396, 4);

        public static string LookupString1078() => 
            Cache[1078] ?? Decode(1078, 14400, 16);

        public static string LookupString1079() => 
            Cache[1079] ?? Decode(1079, 14416, 4);

        public static string LookupString1080() => 
            Cache[1080] ?? Decode(1080, 14420, 18);

        /// <summary>
        /// Follows the odd slots 1065 to 1079, which each pass 4. Slot 1081 passes 24 from 14438,
        /// which is 14420 + 18 from slot 1080.
        /// </summary>
        public static string LookupString1081() => 
            Cache[1081] ?? Decode(1081, 14438, 24);

        public static string LookupString1082() => 
            Cache[1082] ?? Decode(1082, 14462, 7);

        public static string LookupString1083() => 
            Cache[1083] ?? Decode(1083, 14469, 11);

        /// <summary>
        /// With 54, slot 1084 has the widest span from slot 845 up to this point. The next call
        /// starts at 14480 + 54 = 14534.
        /// </summary>
        public static string LookupString1084() => 
            Cache[1084] ?? Decode(1084, 14480, 54);

        public static string LookupString1085() => 
            Cache[1085] ?? Decode(1085, 14534, 17);

        public static string LookupString1086() => 
            Cache[1086] ?? Decode(1086, 14551, 30);

        public static string LookupString1087() => 
            Cache[1087] ?? Decode(1087, 14581, 10);

        public static string LookupString1088() => 
            Cache[1088] ?? Decode(1088, 14591, 31);

        public static string LookupString1089() => 
            Cache[1089] ?? Decode(1089, 14622, 15);

        public static string LookupString1090() => 
            Cache[1090] ?? Decode(1090, 14637, 30);

        public static string LookupString1091() => 
            Cache[1091] ?? Decode(1091, 14667, 10);

        public static string LookupString1092() => 
            Cache[1092] ?? Decode(1092, 14677, 31);

        public static string LookupString1093() => 
            Cache[1093] ?? Decode(1093, 14708, 16);

        public static string LookupString1094() => 
            Cache[1094] ?? Decode(1094, 14724, 30);

        public static string LookupString1095() => 
            Cache[1095] ?? Decode(1095, 14754, 10);

        public static string LookupString1096() => 
            Cache[1096] ?? Decode(1096, 14764, 31);

        /// <summary>
        /// Slots 1097 and 1098 both pass 31, so their starts are exactly 31 apart, 14795 and 14826,
        /// and 14857 comes next for slot 1099.
        /// </summary>
        public static string LookupString1097() => 
            Cache[1097] ?? Decode(1097, 14795, 31);

        public static string LookupString1098() => 
            Cache[1098] ?? Decode(1098, 14826, 31);

        public static string LookupString1099() => 
            Cache[1099] ?? Decode(1099, 14857, 18);

        public static string LookupString1100() => 
            Cache[1100] ?? Decode(1100, 14875, 32);

        public static string LookupString1101() => 
            Cache[1101] ?? Decode(1101, 14907, 12);

        public static string LookupString1102() => 
            Cache[1102] ?? Decode(1102, 14919, 33);

        public static string LookupString1103() => 
            Cache[1103] ?? Decode(1103, 14952, 33);

        public static string LookupString1104() => 
            Cache[1104] ?? Decode(1104, 14985, 27);

        /// <summary>
        /// Slot 1105 reads Cache[1105] and, on a miss, calls Decode over 15012 plus 40, ending at
        /// 15052. Its start is 14985 + 27 from slot 1104.
        /// </summary>
        public static string LookupString1105() => 
            Cache[1105] ?? Decode(1105, 15012, 40);

        public static string LookupString1106() => 
            Cache[1106] ?? Decode(1106, 15052, 28);

        public static string LookupString1107() => 
            Cache[1107] ?? Decode(1107, 15080, 32);

        public static string LookupString1108() => 
            Cache[1108] ?? Decode(1108, 15112, 32);

        public static string LookupString1109() => 
            Cache[1109] ?? Decode(1109, 15144, 30);

        public static string LookupString1110() => 
            Cache[1110] ?? Decode(1110, 15174, 33);

        public static string LookupString1111() => 
            Cache[1111] ?? Decode(1111, 15207, 33);

        public static string LookupString1112() => 
            Cache[1112] ?? Decode(1112, 15240, 31);

        public static string LookupString1113() => 
            Cache[1113] ?? Decode(1113, 15271, 33);

        public static string LookupString1114() => 
            Cache[1114] ?? Decode(1114, 15304, 33);

        public static string LookupString1115() => 
            Cache[1115] ?? Decode(1115, 15337, 14);

        /// <summary>
        /// Here 57 exceeds slot 1084's 54, making this the widest span up to slot 1136. 15351 + 57
        /// = 15408 for slot 1117.
        /// </summary>
        public static string LookupString1116() => 
            Cache[1116] ?? Decode(1116, 15351, 57);

        public static string LookupString1117() => 
            Cache[1117] ?? Decode(1117, 15408, 14);

        public static string LookupString1118() => 
            Cache[1118] ?? Decode(1118, 15422, 31);

        public static string LookupString1119() => 
            Cache[1119] ?? Decode(1119, 15453, 11);

        public static string LookupString1120() => 
            Cache[1120] ?? Decode(1120, 15464, 32);

        public static string LookupString1121() => 
            Cache[1121] ?? Decode(1121, 15496, 20);

        public static string LookupString1122() => 
            Cache[1122] ?? Decode(1122, 15516, 31);

        public static string LookupString1123() => 
            Cache[1123] ?? Decode(1123, 15547, 11);

        public static string LookupString1124() => 
            Cache[1124] ?? Decode(1124, 15558, 32);

        public static string LookupString1125() => 
            Cache[1125] ?? Decode(1125, 15590, 32);

        public static string LookupString1126() => 
            Cache[1126] ?? Decode(1126, 15622, 16);

        public static string LookupString1127() => 
            Cache[1127] ?? Decode(1127, 15638, 31);

        public static string LookupString1128() => 
            Cache[1128] ?? Decode(1128, 15669, 11);

        public static string LookupString1129() => 
            Cache[1129] ?? Decode(1129, 15680, 32);

        public static string LookupString1130() => 
            Cache[1130] ?? Decode(1130, 15712, 12);

        public static string LookupString1131() => 
            Cache[1131] ?? Decode(1131, 15724, 33);

        public static string LookupString1132() => 
            Cache[1132] ?? Decode(1132, 15757, 21);

        public static string LookupString1133() => 
            Cache[1133] ?? Decode(1133, 15778, 32);

        public static string LookupString1134() => 
            Cache[1134] ?? Decode(1134, 15810, 33);

        public static string LookupString1135() => 
            Cache[1135] ?? Decode(1135, 15843, 13);

        public static string LookupString1136() => 
            Cache[1136] ?? Decode(1136, 15856, 13);

        /// <summary>
        /// Slots 1137 to 1145 all pass between 46 and 51, a block of wide spans starting at 15869.
        /// Here 15869 + 49 = 15918 for slot 1138.
        /// </summary>
        public static string LookupString1137() => 
            Cache[1137] ?? Decode(1137, 15869, 49);

        public static string LookupString1138() => 
            Cache[1138] ?? Decode(1138, 15918, 50);

        public static string LookupString1139() => 
            Cache[1139] ?? Decode(1139, 15968, 51);

        public static string LookupString1140() => 
            Cache[1140] ?? Decode(1140, 16019, 46);

        public static string LookupString1141() => 
            Cache[1141] ?? Decode(1141, 16065, 46);

        public static string LookupString1142() => 
            Cache[1142] ?? Decode(1142, 16111, 47);

        public static string LookupString1143() => 
            Cache[1143] ?? Decode(1143, 16158, 47);

        public static string LookupString1144() => 
            Cache[1144] ?? Decode(1144, 16205, 48);

        public static string LookupString1145() => 
            Cache[1145] ?? Decode(1145, 16253, 49);

        /// <summary>
        /// Closes the block of wide entries. 16253 + 49 from slot 1145 gives 16302, and with 23
        /// this span ends at 16325 for slot 1147.
        /// </summary>
        public static string LookupString1146() => 
            Cache[1146] ?? Decode(1146, 16302, 23);

        public static string LookupString1147() => 
            Cache[1147] ?? Decode(1147, 16325, 10);

        public static string LookupString1148() => 
            Cache[1148] ?? Decode(1148, 16335, 16);

        public static string LookupString1149() => 
            Cache[1149] ?? Decode(1149, 16351, 11);

        public static string LookupString1150() => 
            Cache[1150] ?? Decode(1150, 16362, 33);

        public static string LookupString1151() => 
            Cache[1151] ?? Decode(1151, 16395, 11);

        public static string LookupString1152() => 
            Cache[1152] ?? Decode(1152, 16406, 11);

        public static string LookupString1153() => 
            Cache[1153] ?? Decode(1153, 16417, 33);

        public static string LookupString1154() => 
            Cache[1154] ?? Decode(1154, 16450, 33);

        public static string LookupString1155() => 
            Cache[1155] ?? Decode(1155, 16483, 13);

        public static string LookupString1156() => 
            Cache[1156] ?? Decode(1156, 16496, 12);

        public static string LookupString1157() => 
            Cache[1157] ?? Decode(1157, 16508, 34);

        public static string LookupString1158() => 
            Cache[1158] ?? Decode(1158, 16542, 34);

        public static string LookupString1159() => 
            Cache[1159] ?? Decode(1159, 16576, 12);

        public static string LookupString1160() => 
            Cache[1160] ?? Decode(1160, 16588, 34);

        /// <summary>
        /// The Cache slot and the first Decode argument are both 1161, and 16622 + 23 = 16645
        /// matches slot 1162. Every method here keeps these same two links.
        /// </summary>
        public static string LookupString1161() => 
            Cache[1161] ?? Decode(1161, 16622, 23);

        public static string LookupString1162() => 
            Cache[1162] ?? Decode(1162, 16645, 12);

        public static string LookupString1163() => 
            Cache[1163] ?? Decode(1163, 16657, 34);

        public static string LookupString1164() => 
            Cache[1164] ?? Decode(1164, 16691, 34);

        public static string LookupString1165() => 
            Cache[1165] ?? Decode(1165, 16725, 15);

        public static string LookupString1166() => 
            Cache[1166] ?? Decode(1166, 16740, 21);

        public static string LookupString1167() => 
            Cache[1167] ?? Decode(1167, 16761, 11);

        public static string LookupString1168() => 
            Cache[1168] ?? Decode(1168, 16772, 17);

        public static string LookupString1169() => 
            Cache[1169] ?? Decode(1169, 16789, 12);

        public static string LookupString1170() => 
            Cache[1170] ?? Decode(1170, 16801, 34);

        public static string LookupString1171() => 
            Cache[1171] ?? Decode(1171, 16835, 34);

        public static string LookupString1172() => 
            Cache[1172] ?? Decode(1172, 16869, 16);

        public static string LookupString1173() => 
            Cache[1173] ?? Decode(1173, 16885, 21);

        public static string LookupString1174() => 
            Cache[1174] ?? Decode(1174, 16906, 13);

        public static string LookupString1175() => 
            Cache[1175] ?? Decode(1175, 16919, 35);

        public static string LookupString1176() => 
            Cache[1176] ?? Decode(1176, 16954, 35);

        public static string LookupString1177() => 
            Cache[1177] ?? Decode(1177, 16989, 16);

        public static string LookupString1178() => 
            Cache[1178] ?? Decode(1178, 17005, 12);

        public static string LookupString1179() => 
            Cache[1179] ?? Decode(1179, 17017, 16);

        public static string LookupString1180() => 
            Cache[1180] ?? Decode(1180, 17033, 23);

        public static string LookupString1181() => 
            Cache[1181] ?? Decode(1181, 17056, 13);

        public static string LookupString1182() => 
            Cache[1182] ?? Decode(1182, 17069, 35);

        public static string LookupString1183() => 
            Cache[1183] ?? Decode(1183, 17104, 35);

        public static string LookupString1184() => 
            Cache[1184] ?? Decode(1184, 17139, 16);

        /// <summary>
        /// Slot 1185 begins at 17139 + 16 from slot 1184 and passes 8. Slot 1187 repeats that 8 at
        /// 17190, after slot 1186's 27 from 17163.
        /// </summary>
        public static string LookupString1185() => 
            Cache[1185] ?? Decode(1185, 17155, 8);

        public static string LookupString1186() => 
            Cache[1186] ?? Decode(1186, 17163, 27);

        public static string LookupString1187() => 
            Cache[1187] ?? Decode(1187, 17190, 8);

        public static string LookupString1188() => 
            Cache[1188] ?? Decode(1188, 17198, 24);

        public static string LookupString1189() => 
            Cache[1189] ?? Decode(1189, 17222, 21);

        public static string LookupString1190() => 
            Cache[1190] ?? Decode(1190, 17243, 29);

        /// <summary>
        /// Starts a run of three wide entries, 46, 50 and 50. They cover 17272 to 17418, since
        /// 17272 + 46 + 50 + 50 = 17418.
        /// </summary>
        public static string LookupString1191() => 
            Cache[1191] ?? Decode(1191, 17272, 46);

        public static string LookupString1192() => 
            Cache[1192] ?? Decode(1192, 17318, 50);

        public static string LookupString1193() => 
            Cache[1193] ?? Decode(1193, 17368, 50);

        public static string LookupString1194() => 
            Cache[1194] ?? Decode(1194, 17418, 16);

        public static string LookupString1195() => 
            Cache[1195] ?? Decode(1195, 17434, 10);

        public static string LookupString1196() => 
            Cache[1196] ?? Decode(1196, 17444, 19);

        public static string LookupString1197() => 
            Cache[1197] ?? Decode(1197, 17463, 11);

        public static string LookupString1198() => 
            Cache[1198] ?? Decode(1198, 17474, 12);

        public static string LookupString1199() => 
            Cache[1199] ?? Decode(1199, 17486, 12);

        public static string LookupString1200() => 
            Cache[1200] ?? Decode(1200, 17498, 35);

        public static string LookupString1201() => 
            Cache[1201] ?? Decode(1201, 17533, 35);

        public static string LookupString1202() => 
            Cache[1202] ?? Decode(1202, 17568, 16);

        public static string LookupString1203() => 
            Cache[1203] ?? Decode(1203, 17584, 12);

        public static string LookupString1204() => 
            Cache[1204] ?? Decode(1204, 17596, 35);

        public static string LookupString1205() => 
            Cache[1205] ?? Decode(1205, 17631, 35);

        public static string LookupString1206() => 
            Cache[1206] ?? Decode(1206, 17666, 35);

        public static string LookupString1207() => 
            Cache[1207] ?? Decode(1207, 17701, 18);

        public static string LookupString1208() => 
            Cache[1208] ?? Decode(1208, 17719, 12);

        public static string LookupString1209() => 
            Cache[1209] ?? Decode(1209, 17731, 35);

        public static string LookupString1210() => 
            Cache[1210] ?? Decode(1210, 17766, 31);

        /// <summary>
        /// Slot 1211 spans 46 from 17797 and hands 17843 to slot 1212, whose 51 ends at 17894.
        /// </summary>
        public static string LookupString1211() => 
            Cache[1211] ?? Decode(1211, 17797, 46);

        public static string LookupString1212() => 
            Cache[1212] ?? Decode(1212, 17843, 51);

        public static string LookupString1213() => 
            Cache[1213] ?? Decode(1213, 17894, 9);

        public static string LookupString1214() => 
            Cache[1214] ?? Decode(1214, 17903, 16);

        public static string LookupString1215() => 
            Cache[1215] ?? Decode(1215, 17919, 15);

        public static string LookupString1216() => 
            Cache[1216] ?? Decode(1216, 17934, 11);

        public static string LookupString1217() => 
            Cache[1217] ?? Decode(1217, 17945, 23);

        public static string LookupString1218() => 
            Cache[1218] ?? Decode(1218, 17968, 23);

        public static string LookupString1219() => 
            Cache[1219] ?? Decode(1219, 17991, 10);

        public static string LookupString1220() => 
            Cache[1220] ?? Decode(1220, 18001, 8);

        /// <summary>
        /// A miss calls Decode(1221, 18009, 4). 18009 is 18001 + 8 from slot 1220, and 18013 is
        /// where slot 1222 begins.
        /// </summary>
        public static string LookupString1221() => 
            Cache[1221] ?? Decode(1221, 18009, 4);

        public static string LookupString1222() => 
            Cache[1222] ?? Decode(1222, 18013, 26);

        public static string LookupString1223() => 
            Cache[1223] ?? Decode(1223, 18039, 34);

        public static string LookupString1224() => 
            Cache[1224] ?? Decode(1224, 18073, 7);

        public static string LookupString1225() => 
            Cache[1225] ?? Decode(1225, 18080, 8);

        public static string LookupString1226() => 
            Cache[1226] ?? Decode(1226, 18088, 8);

        /// <summary>
        /// From slot 1227 some third arguments go past one hundred: 126 here, which takes the
        /// sequence from 18096 to 18222.
        /// </summary>
        public static string LookupString1227() => 
            Cache[1227] ?? Decode(1227, 18096, 126);

        public static string LookupString1228() => 
            Cache[1228] ?? Decode(1228, 18222, 84);

        public static string LookupString1229() => 
            Cache[1229] ?? Decode(1229, 18306, 98);

        public static string LookupString1230() => 
            Cache[1230] ?? Decode(1230, 18404, 122);

        public static string LookupString1231() => 
            Cache[1231] ?? Decode(1231, 18526, 66);

        /// <summary>
        /// At 216, this is the second widest span here, after slot 1246's 232. 18592 + 216 = 18808
        /// is slot 1233's start.
        /// </summary>
        public static string LookupString1232() => 
            Cache[1232] ?? Decode(1232, 18592, 216);

        public static string LookupString1233() => 
            Cache[1233] ?? Decode(1233, 18808, 92);

        public static string LookupString1234() => 
            Cache[1234] ?? Decode(1234, 18900, 160);

        /// <summary>
        /// Slots 1235 and 1236 are short entries of 2 set between much wider ones. 18900 + 160 =
        /// 19060 reaches here, and 19062 + 2 = 19064 starts slot 1237's 133.
        /// </summary>
        public static string LookupString1235() => 
            Cache[1235] ?? Decode(1235, 19060, 2);

        public static string LookupString1236() => 
            Cache[1236] ?? Decode(1236, 19062, 2);

        /// <summary>
        /// Slot 1237 passes 133 from 19064, ending at 19197, where slot 1238 starts with 124.
        /// </summary>
        public static string LookupString1237() => 
            Cache[1237] ?? Decode(1237, 19064, 133);

        public static string LookupString1238() => 
            Cache[1238] ?? Decode(1238, 19197, 124);

        public static string LookupString1239() => 
            Cache[1239] ?? Decode(1239, 19321, 163);

        public static string LookupString1240() => 
            Cache[1240] ?? Decode(1240, 19484, 67);

        public static string LookupString1241() => 
            Cache[1241] ?? Decode(1241, 19551, 39);

        public static string LookupString1242() => 
            Cache[1242] ?? Decode(1242, 19590, 74);

        public static string LookupString1243() => 
            Cache[1243] ?? Decode(1243, 19664, 146);

        public static string LookupString1244() => 
            Cache[1244] ?? Decode(1244, 19810, 2);

        public static string LookupString1245() => 
            Cache[1245] ?? Decode(1245, 19812, 129);

        /// <summary>
        /// The widest span of all: 232, from 19941 (19812 + 129 via slot 1245) up to 20173.
        /// </summary>
        public static string LookupString1246() => 
            Cache[1246] ?? Decode(1246, 19941, 232);

        public static string LookupString1247() => 
            Cache[1247] ?? Decode(1247, 20173, 67);

        public static string LookupString1248() => 
            Cache[1248] ?? Decode(1248, 20240, 65);

        public static string LookupString1249() => 
            Cache[1249] ?? Decode(1249, 20305, 145);

        /// <summary>
        /// The last method whose name matches its slot. Its span ends at 20450 + 62 = 20512, but
        /// LookupString1251 passes 49051, so no method here uses slots 1251 to 3375 or the values
        /// 20512 to 49050.
        /// </summary>
        public static string LookupString1250() => 
            Cache[1250] ?? Decode(1250, 20450, 62);

        /// <summary>
        /// Named LookupString1251, yet it reads Cache[3376] and passes 3376 to Decode. From here
        /// on, take a method's slot from its body, not its name. 49051 + 52 = 49103 continues the
        /// second run.
        /// </summary>
        public static string LookupString1251() => 
            Cache[3376] ?? Decode(3376, 49051, 52);

        /// <summary>
        /// Slot 3377 passes 3 from 49103, and slot 3378 starts at 49106 with 98.
        /// </summary>
        public static string LookupString1252() => 
            Cache[3377] ?? Decode(3377, 49103, 3);

        public static string LookupString1253() => 
            Cache[3378] ?? Decode(3378, 49106, 98);

        public static string LookupString1254() => 
            Cache[3379] ?? Decode(3379, 49204, 57);

        public static string LookupString1255() => 
            Cache[3380] ?? Decode(3380, 49261, 52);

        public static string LookupString1256() => 
            Cache[3381] ?? Decode(3381, 49313, 42);

        public static string LookupString1257() => 
            Cache[3382] ?? Decode(3382, 49355, 3);

        /// <summary>
        /// Names skip from LookupString1257 to LookupString1275, while slots go on from 3382 to
        /// 3383 without a gap. 49355 + 3 = 49358 links this call to the one before.
        /// </summary>
        public static string LookupString1275() => 
            Cache[3383] ?? Decode(3383, 49358, 2);

        /// <summary>
        /// The third argument is 1, the smallest in use here, so slot 3385 starts just one value
        /// later, at 49361.
        /// </summary>
        public static string LookupString1283() => 
            Cache[3384] ?? Decode(3384, 49360, 1);

        public static string LookupString1284() => 
            Cache[3385] ?? Decode(3385, 49361, 26);

        /// <summary>
        /// Another jump in names, LookupString1284 to LookupString1301, with no jump in slots (3385
        /// to 3386) and none in the second argument (49361 + 26 = 49387).
        /// </summary>
        public static string LookupString1301() => 
            Cache[3386] ?? Decode(3386, 49387, 2);

        public static string LookupString1312() => 
            Cache[3387] ?? Decode(3387, 49389, 2);

        public static string LookupString1319() => 
            Cache[3388] ?? Decode(3388, 49391, 2);

        public static string LookupString1325() => 
            Cache[3389] ?? Decode(3389, 49393, 2);

        public static string LookupString1326() => 
            Cache[3390] ?? Decode(3390, 49395, 5);

        public static string LookupString1327() => 
            Cache[3391] ?? Decode(3391, 49400, 6);

        public static string LookupString1328() => 
            Cache[3392] ?? Decode(3392, 49406, 8);

        /// <summary>
        /// LookupString1331 and LookupString1332 read slots 3393 and 3394, each with a third
        /// argument of 1, so their second arguments are consecutive: 49414 and 49415.
        /// </summary>
        public static string LookupString1331() => 
            Cache[3393] ?? Decode(3393, 49414, 1);

        public static string LookupString1332() => 
            Cache[3394] ?? Decode(3394, 49415, 1);

        public static string LookupString1333() => 
            Cache[3395] ?? Decode(3395, 49416, 4);

        public static string LookupString1334() => 
            Cache[3396] ?? Decode(3396, 49420, 4);

        public static string LookupString1336() => 
            Cache[3397] ?? Decode(3397, 49424, 27);

        /// <summary>
        /// 49424 + 27 from slot 3397 gives 49451, and this call's 2 leads to 49453 for slot 3399.
        /// </summary>
        public static string LookupString1346() => 
            Cache[3398] ?? Decode(3398, 49451, 2);

        public static string LookupString1347() => 
            Cache[3399] ?? Decode(3399, 49453, 3);

        public static string LookupString1348() => 
            Cache[3400] ?? Decode(3400, 49456, 2);

        public static string LookupString1349() => 
            Cache[3401] ?? Decode(3401, 49458, 30);

        public static string LookupString1350() => 
            Cache[3402] ?? Decode(3402, 49488, 27);

        public static string LookupString1351() => 
            Cache[3403] ?? Decode(3403, 49515, 30);

        /// <summary>
        /// Slot 3404 spans 45, from 49545 to 49590. Slots 3401 to 3404 together run from 49458 to
        /// 49590, a sum of 30 + 27 + 30 + 45 = 132.
        /// </summary>
        public static string LookupString1352() => 
            Cache[3404] ?? Decode(3404, 49545, 45);

        public static string LookupString1353() => 
            Cache[3405] ?? Decode(3405, 49590, 3);

        public static string LookupString1354() => 
            Cache[3406] ?? Decode(3406, 49593, 3);

        public static string LookupString1355() => 
            Cache[3407] ?? Decode(3407, 49596, 13);

        public static string LookupString1356() => 
            Cache[3408] ?? Decode(3408, 49609, 8);

        public static string LookupString1357() => 
            Cache[3409] ?? Decode(3409, 49617, 8);

        public static string LookupString1358() => 
            Cache[3410] ?? Decode(3410, 49625, 10);

        public static string LookupString1359() => 
            Cache[3411] ?? Decode(3411, 49635, 8);

        public static string LookupString1360() => 
            Cache[3412] ?? Decode(3412, 49643, 10);

        public static string LookupString1361() => 
            Cache[3413] ?? Decode(3413, 49653, 37);

        /// <summary>
        /// Another 1: 49653 + 37 from slot 3413 reaches 49690, and the next call starts at 49691.
        /// </summary>
        public static string LookupString1362() => 
            Cache[3414] ?? Decode(3414, 49690, 1);

        public static string LookupString1363() => 
            Cache[3415] ?? Decode(3415, 49691, 29);

        public static string LookupString1364() => 
            Cache[3416] ?? Decode(3416, 49720, 35);

        public static string LookupString1365() => 
            Cache[3417] ?? Decode(3417, 49755, 17);

        public static string LookupString1366() => 
            Cache[3418] ?? Decode(3418, 49772, 44);

        public static string LookupString1367() => 
            Cache[3419] ?? Decode(3419, 49816, 45);

        public static string LookupString1368() => 
            Cache[3420] ?? Decode(3420, 49861, 39);

        public static string LookupString1369() => 
            Cache[3421] ?? Decode(3421, 49900, 37);

        public static string LookupString1370() => 
            Cache[3422] ?? Decode(3422, 49937, 41);

        public static string LookupString1371() => 
            Cache[3423] ?? Decode(3423, 49978, 29);

        public static string LookupString1372() => 
            Cache[3424] ?? Decode(3424, 50007, 28);

        public static string LookupString1373() => 
            Cache[3425] ?? Decode(3425, 50035, 34);

        public static string LookupString1374() => 
            Cache[3426] ?? Decode(3426, 50069, 30);

        public static string LookupString1375() => 
            Cache[3427] ?? Decode(3427, 50099, 31);

        /// <summary>
        /// Short entries of 2 sit between spans near thirty. Slot 3427 ends at 50099 + 31 = 50130,
        /// and slot 3429 starts at 50132.
        /// </summary>
        public static string LookupString1376() => 
            Cache[3428] ?? Decode(3428, 50130, 2);

        public static string LookupString1377() => 
            Cache[3429] ?? Decode(3429, 50132, 33);

        public static string LookupString1378() => 
            Cache[3430] ?? Decode(3430, 50165, 29);

        public static string LookupString1379() => 
            Cache[3431] ?? Decode(3431, 50194, 2);

        public static string LookupString1380() => 
            Cache[3432] ?? Decode(3432, 50196, 33);

        public static string LookupString1381() => 
            Cache[3433] ?? Decode(3433, 50229, 5);

        public static string LookupString1382() => 
            Cache[3434] ?? Decode(3434, 50234, 4);

        public static string LookupString1383() => 
            Cache[3435] ?? Decode(3435, 50238, 8);

        public static string LookupString1384() => 
            Cache[3436] ?? Decode(3436, 50246, 8);

        public static string LookupString1385() => 
            Cache[3437] ?? Decode(3437, 50254, 10);

        public static string LookupString1386() => 
            Cache[3438] ?? Decode(3438, 50264, 4);

        public static string LookupString1387() => 
            Cache[3439] ?? Decode(3439, 50268, 26);

        public static string LookupString1388() => 
            Cache[3440] ?? Decode(3440, 50294, 21);

        public static string LookupString1389() => 
            Cache[3441] ?? Decode(3441, 50315, 23);

        public static string LookupString1390() => 
            Cache[3442] ?? Decode(3442, 50338, 18);

        public static string LookupString1391() => 
            Cache[3443] ?? Decode(3443, 50356, 18);

        public static string LookupString1392() => 
            Cache[3444] ?? Decode(3444, 50374, 33);

        public static string LookupString1393() => 
            Cache[3445] ?? Decode(3445, 50407, 20);

        /// <summary>
        /// Reads slot 3446, then on a null asks Decode for 49 from 50427. The following slot, 3447,
        /// starts at 50476.
        /// </summary>
        public static string LookupString1394() => 
            Cache[3446] ?? Decode(3446, 50427, 49);

        public static string LookupString1395() => 
            Cache[3447] ?? Decode(3447, 50476, 5);

        public static string LookupString1396() => 
            Cache[3448] ?? Decode(3448, 50481, 1);

        public static string LookupString1397() => 
            Cache[3449] ?? Decode(3449, 50482, 4);

        public static string LookupString1398() => 
            Cache[3450] ?? Decode(3450, 50486, 4);

        public static string LookupString1399() => 
            Cache[3451] ?? Decode(3451, 50490, 3);

        public static string LookupString1400() => 
            Cache[3452] ?? Decode(3452, 50493, 2);

        public static string LookupString1401() => 
            Cache[3453] ?? Decode(3453, 50495, 9);

        public static string LookupString1402() => 
            Cache[3454] ?? Decode(3454, 50504, 1);

        public static string LookupString1403() => 
            Cache[3455] ?? Decode(3455, 50505, 11);

        public static string LookupString1404() => 
            Cache[3456] ?? Decode(3456, 50516, 7);

        public static string LookupString1405() => 
            Cache[3457] ?? Decode(3457, 50523, 24);

        public static string LookupString1406() => 
            Cache[3458] ?? Decode(3458, 50547, 26);

        public static string LookupString1407() => 
            Cache[3459] ?? Decode(3459, 50573, 29);

        public static string LookupString1408() => 
            Cache[3460] ?? Decode(3460, 50602, 28);

        public static string LookupString1409() => 
            Cache[3461] ?? Decode(3461, 50630, 40);

        public static string LookupString1410() => 
            Cache[3462] ?? Decode(3462, 50670, 31);

        public static string LookupString1411() => 
            Cache[3463] ?? Decode(3463, 50701, 32);

        public static string LookupString1412() => 
            Cache[3464] ?? Decode(3464, 50733, 23);

        public static string LookupString1413() => 
            Cache[3465] ?? Decode(3465, 50756, 9);

        public static string LookupString1414() => 
            Cache[3466] ?? Decode(3466, 50765, 23);

        public static string LookupString1415() => 
            Cache[3467] ?? Decode(3467, 50788, 33);

        public static string LookupString1416() => 
            Cache[3468] ?? Decode(3468, 50821, 30);

        /// <summary>
        /// Names jump again, 1416 to 1423, over slots 3468 to 3469. 50821 + 30 = 50851 keeps the
        /// second argument continuous.
        /// </summary>
        public static string LookupString1423() => 
            Cache[3469] ?? Decode(3469, 50851, 2);

        public static string LookupString1438() => 
            Cache[3470] ?? Decode(3470, 50853, 15);

        public static string LookupString1439() => 
            Cache[3471] ?? Decode(3471, 50868, 6);

        public static string LookupString1444() => 
            Cache[3472] ?? Decode(3472, 50874, 3);

        /// <summary>
        /// The name jump from LookupString1444 to LookupString1499 is the largest so far, 55, yet
        /// slot 3472 is followed by 3473, and 50874 + 3 = 50877.
        /// </summary>
        public static string LookupString1499() => 
            Cache[3473] ?? Decode(3473, 50877, 3);

        public static string LookupString1505() => 
            Cache[3474] ?? Decode(3474, 50880, 3);

        public static string LookupString1508() => 
            Cache[3475] ?? Decode(3475, 50883, 6);

        public static string LookupString1510() => 
            Cache[3476] ?? Decode(3476, 50889, 10);

        public static string LookupString1512() => 
            Cache[3477] ?? Decode(3477, 50899, 10);

        /// <summary>
        /// Slots 3478 to 3484 each pass 2, starting at 50909, so their second arguments are 50909,
        /// 50911 and so on up to 50921.
        /// </summary>
        public static string LookupString1515() => 
            Cache[3478] ?? Decode(3478, 50909, 2);

        public static string LookupString1516() => 
            Cache[3479] ?? Decode(3479, 50911, 2);

        public static string LookupString1517() => 
            Cache[3480] ?? Decode(3480, 50913, 2);

        public static string LookupString1518() => 
            Cache[3481] ?? Decode(3481, 50915, 2);

        public static string LookupString1519() => 
            Cache[3482] ?? Decode(3482, 50917, 2);

        public static string LookupString1520() => 
            Cache[3483] ?? Decode(3483, 50919, 2);

        public static string LookupString1521() => 
            Cache[3484] ?? Decode(3484, 50921, 2);

        public static string LookupString1522() => 
            Cache[3485] ?? Decode(3485, 50923, 11);

        public static string LookupString1523() => 
            Cache[3486] ?? Decode(3486, 50934, 7);

        public static string LookupString1524() => 
            Cache[3487] ?? Decode(3487, 50941, 7);

        public static string LookupString1525() => 
            Cache[3488] ?? Decode(3488, 50948, 11);

        public static string LookupString1526() => 
            Cache[3489] ?? Decode(3489, 50959, 6);

        public static string LookupString1527() => 
            Cache[3490] ?? Decode(3490, 50965, 6);

        public static string LookupString1528() => 
            Cache[3491] ?? Decode(3491, 50971, 7);

        public static string LookupString1529() => 
            Cache[3492] ?? Decode(3492, 50978, 5);

        public static string LookupString1530() => 
            Cache[3493] ?? Decode(3493, 50983, 5);

        public static string LookupString1531() => 
            Cache[3494] ?? Decode(3494, 50988, 8);

        public static string LookupString1532() => 
            Cache[3495] ?? Decode(3495, 50996, 6);

        public static string LookupString1533() => 
            Cache[3496] ?? Decode(3496, 51002, 7);

        public static string LookupString1534() => 
            Cache[3497] ?? Decode(3497, 51009, 8);

        public static string LookupString1535() => 
            Cache[3498] ?? Decode(3498, 51017, 7);

        public static string LookupString1536() => 
            Cache[3499] ?? Decode(3499, 51024, 11);

        /// <summary>
        /// Slots 3500 and 3501 each pass 1, at 51035 and 51036. Eleven slots of 2 follow, from
        /// 51037 to 51057.
        /// </summary>
        public static string LookupString1537() => 
            Cache[3500] ?? Decode(3500, 51035, 1);

        public static string LookupString1538() => 
            Cache[3501] ?? Decode(3501, 51036, 1);

        public static string LookupString1539() => 
            Cache[3502] ?? Decode(3502, 51037, 2);

        public static string LookupString1540() => 
            Cache[3503] ?? Decode(3503, 51039, 2);

        public static string LookupString1541() => 
            Cache[3504] ?? Decode(3504, 51041, 2);

        public static string LookupString1542() => 
            Cache[3505] ?? Decode(3505, 51043, 2);

        public static string LookupString1543() => 
            Cache[3506] ?? Decode(3506, 51045, 2);

        public static string LookupString1544() => 
            Cache[3507] ?? Decode(3507, 51047, 2);

        public static string LookupString1545() => 
            Cache[3508] ?? Decode(3508, 51049, 2);

        public static string LookupString1546() => 
            Cache[3509] ?? Decode(3509, 51051, 2);

        public static string LookupString1547() => 
            Cache[3510] ?? Decode(3510, 51053, 2);

        public static string LookupString1548() => 
            Cache[3511] ?? Decode(3511, 51055, 2);

        public static string LookupString1549() => 
            Cache[3512] ?? Decode(3512, 51057, 2);

        /// <summary>
        /// Ends that run of 2s. 51057 + 2 = 51059 starts this span of 45, and 51104 is slot 3514's
        /// start.
        /// </summary>
        public static string LookupString1550() => 
            Cache[3513] ?? Decode(3513, 51059, 45);

        public static string LookupString1551() => 
            Cache[3514] ?? Decode(3514, 51104, 2);

        public static string LookupString1552() => 
            Cache[3515] ?? Decode(3515, 51106, 13);

        public static string LookupString1553() => 
            Cache[3516] ?? Decode(3516, 51119, 28);

        public static string LookupString1554() => 
            Cache[3517] ?? Decode(3517, 51147, 1);

        public static string LookupString1555() => 
            Cache[3518] ?? Decode(3518, 51148, 2);

        public static string LookupString1556() => 
            Cache[3519] ?? Decode(3519, 51150, 27);

        public static string LookupString1557() => 
            Cache[3520] ?? Decode(3520, 51177, 37);

        public static string LookupString1558() => 
            Cache[3521] ?? Decode(3521, 51214, 2);

        /// <summary>
        /// Passes 64 from 51216. With slot 3523's 54, the two cover 51216 to 51334 (64 + 54 = 118).
        /// </summary>
        public static string LookupString1559() => 
            Cache[3522] ?? Decode(3522, 51216, 64);

        public static string LookupString1560() => 
            Cache[3523] ?? Decode(3523, 51280, 54);

        public static string LookupString1561() => 
            Cache[3524] ?? Decode(3524, 51334, 2);

        public static string LookupString1562() => 
            Cache[3525] ?? Decode(3525, 51336, 2);

        public static string LookupString1563() => 
            Cache[3526] ?? Decode(3526, 51338, 2);

        public static string LookupString1564() => 
            Cache[3527] ?? Decode(3527, 51340, 8);

        public static string LookupString1565() => 
            Cache[3528] ?? Decode(3528, 51348, 34);

        /// <summary>
        /// A span of one: 51348 + 34 from slot 3528 gives 51382, and slot 3530 starts at 51383.
        /// </summary>
        public static string LookupString1566() => 
            Cache[3529] ?? Decode(3529, 51382, 1);

        public static string LookupString1567() => 
            Cache[3530] ?? Decode(3530, 51383, 33);

        public static string LookupString1568() => 
            Cache[3531] ?? Decode(3531, 51416, 2);

        public static string LookupString1569() => 
            Cache[3532] ?? Decode(3532, 51418, 9);

        public static string LookupString1570() => 
            Cache[3533] ?? Decode(3533, 51427, 14);

        public static string LookupString1571() => 
            Cache[3534] ?? Decode(3534, 51441, 16);

        public static string LookupString1572() => 
            Cache[3535] ?? Decode(3535, 51457, 12);

        public static string LookupString1573() => 
            Cache[3536] ?? Decode(3536, 51469, 15);

        public static string LookupString1574() => 
            Cache[3537] ?? Decode(3537, 51484, 13);

        /// <summary>
        /// Slots 3538 and 3539 each take 1, at 51497 and 51498. Slot 3540 then passes 5 from 51499.
        /// </summary>
        public static string LookupString1575() => 
            Cache[3538] ?? Decode(3538, 51497, 1);

        public static string LookupString1576() => 
            Cache[3539] ?? Decode(3539, 51498, 1);

        public static string LookupString1577() => 
            Cache[3540] ?? Decode(3540, 51499, 5);

        public static string LookupString1578() => 
            Cache[3541] ?? Decode(3541, 51504, 5);

        public static string LookupString1579() => 
            Cache[3542] ?? Decode(3542, 51509, 4);

        public static string LookupString1580() => 
            Cache[3543] ?? Decode(3543, 51513, 5);

        public static string LookupString1581() => 
            Cache[3544] ?? Decode(3544, 51518, 5);

        public static string LookupString1582() => 
            Cache[3545] ?? Decode(3545, 51523, 5);

        public static string LookupString1583() => 
            Cache[3546] ?? Decode(3546, 51528, 5);

        public static string LookupString1584() => 
            Cache[3547] ?? Decode(3547, 51533, 5);

        public static string LookupString1585() => 
            Cache[3548] ?? Decode(3548, 51538, 5);

        public static string LookupString1586() => 
            Cache[3549] ?? Decode(3549, 51543, 9);

        public static string LookupString1587() => 
            Cache[3550] ?? Decode(3550, 51552, 10);

        public static string LookupString1588() => 
            Cache[3551] ?? Decode(3551, 51562, 9);

        public static string LookupString1589() => 
            Cache[3552] ?? Decode(3552, 51571, 10);

        public static string LookupString1590() => 
            Cache[3553] ?? Decode(3553, 51581, 9);

        public static string LookupString1591() => 
            Cache[3554] ?? Decode(3554, 51590, 10);

        public static string LookupString1592() => 
            Cache[3555] ?? Decode(3555, 51600, 9);

        public static string LookupString1593() => 
            Cache[3556] ?? Decode(3556, 51609, 10);

        public static string LookupString1594() => 
            Cache[3557] ?? Decode(3557, 51619, 9);

        public static string LookupString1595() => 
            Cache[3558] ?? Decode(3558, 51628, 10);

        /// <summary>
        /// Follows ten slots that alternate 9 and 10, starting at 51543. Five pairs of 19 give
        /// 51543 + 95 = 51638, the value passed here.
        /// </summary>
        public static string LookupString1596() => 
            Cache[3559] ?? Decode(3559, 51638, 3);

        public static string LookupString1597() => 
            Cache[3560] ?? Decode(3560, 51641, 31);

        public static string LookupString1598() => 
            Cache[3561] ?? Decode(3561, 51672, 2);

        public static string LookupString1599() => 
            Cache[3562] ?? Decode(3562, 51674, 2);

        public static string LookupString1600() => 
            Cache[3563] ?? Decode(3563, 51676, 2);

        public static string LookupString1601() => 
            Cache[3564] ?? Decode(3564, 51678, 2);

        public static string LookupString1602() => 
            Cache[3565] ?? Decode(3565, 51680, 2);

        public static string LookupString1603() => 
            Cache[3566] ?? Decode(3566, 51682, 2);

        public static string LookupString1604() => 
            Cache[3567] ?? Decode(3567, 51684, 2);

        /// <summary>
        /// Seven slots of 2 from 51672 (slots 3561 to 3567) end at 51672 + 14 = 51686, where this
        /// span of 33 starts.
        /// </summary>
        public static string LookupString1605() => 
            Cache[3568] ?? Decode(3568, 51686, 33);

        public static string LookupString1606() => 
            Cache[3569] ?? Decode(3569, 51719, 2);

        public static string LookupString1607() => 
            Cache[3570] ?? Decode(3570, 51721, 2);

        public static string LookupString1608() => 
            Cache[3571] ?? Decode(3571, 51723, 2);

        /// <summary>
        /// Passes 51 from 51725, reached after three slots of 2 starting at 51719. Slot 3573 starts
        /// at 51776.
        /// </summary>
        public static string LookupString1609() => 
            Cache[3572] ?? Decode(3572, 51725, 51);

        public static string LookupString1610() => 
            Cache[3573] ?? Decode(3573, 51776, 37);

        public static string LookupString1611() => 
            Cache[3574] ?? Decode(3574, 51813, 2);

        public static string LookupString1612() => 
            Cache[3575] ?? Decode(3575, 51815, 39);

        public static string LookupString1613() => 
            Cache[3576] ?? Decode(3576, 51854, 2);

        public static string LookupString1614() => 
            Cache[3577] ?? Decode(3577, 51856, 2);

        public static string LookupString1615() => 
            Cache[3578] ?? Decode(3578, 51858, 2);

        public static string LookupString1616() => 
            Cache[3579] ?? Decode(3579, 51860, 9);

        public static string LookupString1617() => 
            Cache[3580] ?? Decode(3580, 51869, 11);

        public static string LookupString1618() => 
            Cache[3581] ?? Decode(3581, 51880, 13);

        public static string LookupString1619() => 
            Cache[3582] ?? Decode(3582, 51893, 12);

        public static string LookupString1620() => 
            Cache[3583] ?? Decode(3583, 51905, 15);

        public static string LookupString1621() => 
            Cache[3584] ?? Decode(3584, 51920, 15);

        public static string LookupString1622() => 
            Cache[3585] ?? Decode(3585, 51935, 15);

        public static string LookupString1623() => 
            Cache[3586] ?? Decode(3586, 51950, 15);

        public static string LookupString1624() => 
            Cache[3587] ?? Decode(3587, 51965, 13);

        public static string LookupString1625() => 
            Cache[3588] ?? Decode(3588, 51978, 15);

        /// <summary>
        /// Slot 3589 starts at 51978 + 15 from slot 3588 and passes 6, ending at 51999.
        /// </summary>
        public static string LookupString1626() => 
            Cache[3589] ?? Decode(3589, 51993, 6);

        public static string LookupString1627() => 
            Cache[3590] ?? Decode(3590, 51999, 7);

        public static string LookupString1628() => 
            Cache[3591] ?? Decode(3591, 52006, 4);

        public static string LookupString1629() => 
            Cache[3592] ?? Decode(3592, 52010, 5);

        public static string LookupString1630() => 
            Cache[3593] ?? Decode(3593, 52015, 5);

        public static string LookupString1631() => 
            Cache[3594] ?? Decode(3594, 52020, 5);

        public static string LookupString1632() => 
            Cache[3595] ?? Decode(3595, 52025, 5);

        public static string LookupString1633() => 
            Cache[3596] ?? Decode(3596, 52030, 5);

        public static string LookupString1634() => 
            Cache[3597] ?? Decode(3597, 52035, 5);

        public static string LookupString1635() => 
            Cache[3598] ?? Decode(3598, 52040, 5);

        public static string LookupString1636() => 
            Cache[3599] ?? Decode(3599, 52045, 5);

        public static string LookupString1637() => 
            Cache[3600] ?? Decode(3600, 52050, 5);

        public static string LookupString1638() => 
            Cache[3601] ?? Decode(3601, 52055, 5);

        /// <summary>
        /// Ten slots of 5 from 52010 (slots 3592 to 3601) end here at 52060. From this slot through
        /// 3609 each passes 10, reaching 52140 after eight steps.
        /// </summary>
        public static string LookupString1639() => 
            Cache[3602] ?? Decode(3602, 52060, 10);

        public static string LookupString1640() => 
            Cache[3603] ?? Decode(3603, 52070, 10);

        public static string LookupString1641() => 
            Cache[3604] ?? Decode(3604, 52080, 10);

        public static string LookupString1642() => 
            Cache[3605] ?? Decode(3605, 52090, 10);

        public static string LookupString1643() => 
            Cache[3606] ?? Decode(3606, 52100, 10);

        public static string LookupString1644() => 
            Cache[3607] ?? Decode(3607, 52110, 10);

        public static string LookupString1645() => 
            Cache[3608] ?? Decode(3608, 52120, 10);

        public static string LookupString1646() => 
            Cache[3609] ?? Decode(3609, 52130, 10);

        /// <summary>
        /// Picks up at 52140, the end of the eight slots of 10, and passes 2.
        /// </summary>
        public static string LookupString1647() => 
            Cache[3610] ?? Decode(3610, 52140, 2);

        public static string LookupString1648() => 
            Cache[3611] ?? Decode(3611, 52142, 2);

        public static string LookupString1649() => 
            Cache[3612] ?? Decode(3612, 52144, 38);

        public static string LookupString1650() => 
            Cache[3613] ?? Decode(3613, 52182, 33);

        public static string LookupString1651() => 
            Cache[3614] ?? Decode(3614, 52215, 2);

        public static string LookupString1652() => 
            Cache[3615] ?? Decode(3615, 52217, 2);

        public static string LookupString1653() => 
            Cache[3616] ?? Decode(3616, 52219, 2);

        public static string LookupString1654() => 
            Cache[3617] ?? Decode(3617, 52221, 2);

        /// <summary>
        /// Sits between two runs of slots passing 2 (3614 to 3617 and 3619 to 3622). This one
        /// passes 22 from 52223 and hands 52245 to slot 3619.
        /// </summary>
        public static string LookupString1655() => 
            Cache[3618] ?? Decode(3618, 52223, 22);

        public static string LookupString1656() => 
            Cache[3619] ?? Decode(3619, 52245, 2);

        public static string LookupString1657() => 
            Cache[3620] ?? Decode(3620, 52247, 2);

        public static string LookupString1658() => 
            Cache[3621] ?? Decode(3621, 52249, 2);

        public static string LookupString1659() => 
            Cache[3622] ?? Decode(3622, 52251, 2);

        public static string LookupString1660() => 
            Cache[3623] ?? Decode(3623, 52253, 9);

        public static string LookupString1661() => 
            Cache[3624] ?? Decode(3624, 52262, 12);

        public static string LookupString1662() => 
            Cache[3625] ?? Decode(3625, 52274, 11);

        /// <summary>
        /// Slot 3626 passes 1 from 52285. The next sixteen slots, 3627 to 3642, each pass 2, from
        /// 52286 up to 52316.
        /// </summary>
        public static string LookupString1663() => 
            Cache[3626] ?? Decode(3626, 52285, 1);

        public static string LookupString1664() => 
            Cache[3627] ?? Decode(3627, 52286, 2);

        public static string LookupString1665() => 
            Cache[3628] ?? Decode(3628, 52288, 2);

        public static string LookupString1666() => 
            Cache[3629] ?? Decode(3629, 52290, 2);

        public static string LookupString1667() => 
            Cache[3630] ?? Decode(3630, 52292, 2);

        public static string LookupString1668() => 
            Cache[3631] ?? Decode(3631, 52294, 2);

        public static string LookupString1669() => 
            Cache[3632] ?? Decode(3632, 52296, 2);

        public static string LookupString1670() => 
            Cache[3633] ?? Decode(3633, 52298, 2);

        public static string LookupString1671() => 
            Cache[3634] ?? Decode(3634, 52300, 2);

        public static string LookupString1672() => 
            Cache[3635] ?? Decode(3635, 52302, 2);

        public static string LookupString1673() => 
            Cache[3636] ?? Decode(3636, 52304, 2);

        public static string LookupString1674() => 
            Cache[3637] ?? Decode(3637, 52306, 2);

        public static string LookupString1675() => 
            Cache[3638] ?? Decode(3638, 52308, 2);

        public static string LookupString1676() => 
            Cache[3639] ?? Decode(3639, 52310, 2);

        public static string LookupString1677() => 
            Cache[3640] ?? Decode(3640, 52312, 2);

        public static string LookupString1678() => 
            Cache[3641] ?? Decode(3641, 52314, 2);

        public static string LookupString1679() => 
            Cache[3642] ?? Decode(3642, 52316, 2);

        /// <summary>
        /// 52316 + 2 from slot 3642 gives 52318. Adding 44 here, then 39 and 31 in the next two
        /// slots, reaches 52432.
        /// </summary>
        public static string LookupString1680() => 
            Cache[3643] ?? Decode(3643, 52318, 44);

        public static string LookupString1681() => 
            Cache[3644] ?? Decode(3644, 52362, 39);

        public static string LookupString1682() => 
            Cache[3645] ?? Decode(3645, 52401, 31);

        /// <summary>
        /// Names jump from 1682 to 1709, and to 1759 in the next method, while slots run 3645,
        /// 3646, 3647 in step.
        /// </summary>
        public static string LookupString1709() => 
            Cache[3646] ?? Decode(3646, 52432, 2);

        public static string LookupString1759() => 
            Cache[3647] ?? Decode(3647, 52434, 8);

        public static string LookupString1760() => 
            Cache[3648] ?? Decode(3648, 52442, 7);

        public static string LookupString1761() => 
            Cache[3649] ?? Decode(3649, 52449, 5);

        public static string LookupString1762() => 
            Cache[3650] ?? Decode(3650, 52454, 26);

        public static string LookupString1763() => 
            Cache[3651] ?? Decode(3651, 52480, 27);

        public static string LookupString1764() => 
            Cache[3652] ?? Decode(3652, 52507, 14);

        public static string LookupString1765() => 
            Cache[3653] ?? Decode(3653, 52521, 62);

        public static string LookupString1766() => 
            Cache[3654] ?? Decode(3654, 52583, 57);

        public static string LookupString1767() => 
            Cache[3655] ?? Decode(3655, 52640, 6);

        public static string LookupString1768() => 
            Cache[3656] ?? Decode(3656, 52646, 59);

        public static string LookupString1769() => 
            Cache[3657] ?? Decode(3657, 52705, 22);

        public static string LookupString1770() => 
            Cache[3658] ?? Decode(3658, 52727, 9);

        public static string LookupString1771() => 
            Cache[3659] ?? Decode(3659, 52736, 10);

        public static string LookupString1772() => 
            Cache[3660] ?? Decode(3660, 52746, 8);

        public static string LookupString1773() => 
            Cache[3661] ?? Decode(3661, 52754, 4);

        public static string LookupString1774() => 
            Cache[3662] ?? Decode(3662, 52758, 7);

        public static string LookupString1775() => 
            Cache[3663] ?? Decode(3663, 52765, 7);

        public static string LookupString1776() => 
            Cache[3664] ?? Decode(3664, 52772, 43);

        public static string LookupString1777() => 
            Cache[3665] ?? Decode(3665, 52815, 13);

        public static string LookupString1778() => 
            Cache[3666] ?? Decode(3666, 52828, 10);

        public static string LookupString1779() => 
            Cache[3667] ?? Decode(3667, 52838, 10);

        public static string LookupString1780() => 
            Cache[3668] ?? Decode(3668, 52848, 11);

        public static string LookupString1781() => 
            Cache[3669] ?? Decode(3669, 52859, 6);

        public static string LookupString1782() => 
            Cache[3670] ?? Decode(3670, 52865, 30);

        public static string LookupString1783() => 
            Cache[3671] ?? Decode(3671, 52895, 7);

        public static string LookupString1784() => 
            Cache[3672] ?? Decode(3672, 52902, 16);

        public static string LookupString1785() => 
            Cache[3673] ?? Decode(3673, 52918, 1);

        public static string LookupString1786() => 
            Cache[3674] ?? Decode(3674, 52919, 4);

        public static string LookupString1787() => 
            Cache[3675] ?? Decode(3675, 52923, 17);

        public static string LookupString1788() => 
            Cache[3676] ?? Decode(3676, 52940, 2);

        public static string LookupString1789() => 
            Cache[3677] ?? Decode(3677, 52942, 7);

        public static string LookupString1790() => 
            Cache[3678] ?? Decode(3678, 52949, 12);

        /// <summary>
        /// From here names rise by uneven steps (1790, 1848, 1928, 1953, 2076), while slots still
        /// go up by one, from 3678 to 3679 and on.
        /// </summary>
        public static string LookupString1848() => 
            Cache[3679] ?? Decode(3679, 52961, 1);

        public static string LookupString1928() => 
            Cache[3680] ?? Decode(3680, 52962, 4);

        public static string LookupString1953() => 
            Cache[3681] ?? Decode(3681, 52966, 2);

        public static string LookupString2076() => 
            Cache[3682] ?? Decode(3682, 52968, 8);

        public static string LookupString2083() => 
            Cache[3683] ?? Decode(3683, 52976, 1);

        public static string LookupString2086() => 
            Cache[3684] ?? Decode(3684, 52977, 5);

        /// <summary>
        /// 52977 + 5 from slot 3684 gives 52982 for slot 3685. From here names and slots rise
        /// together again, up to LookupString2377 and slot 3702.
        /// </summary>
        public static string LookupString2360() => 
            Cache[3685] ?? Decode(3685, 52982, 4);

        public static string LookupString2361() => 
            Cache[3686] ?? Decode(3686, 52986, 5);

        public static string LookupString2362() => 
            Cache[3687] ?? Decode(3687, 52991, 3);

        public static string LookupString2363() => 
            Cache[3688] ?? Decode(3688, 52994, 5);

        public static string LookupString2364() => 
            Cache[3689] ?? Decode(3689, 52999, 6);

        public static string LookupString2365() => 
            Cache[3690] ?? Decode(3690, 53005, 4);

        public static string LookupString2366() => 
            Cache[3691] ?? Decode(3691, 53009, 8);

        public static string LookupString2367() => 
            Cache[3692] ?? Decode(3692, 53017, 5);

        public static string LookupString2368() => 
            Cache[3693] ?? Decode(3693, 53022, 3);

        public static string LookupString2369() => 
            Cache[3694] ?? Decode(3694, 53025, 9);

        public static string LookupString2370() => 
            Cache[3695] ?? Decode(3695, 53034, 12);

        public static string LookupString2371() => 
            Cache[3696] ?? Decode(3696, 53046, 11);

        public static string LookupString2372() => 
            Cache[3697] ?? Decode(3697, 53057, 4);

        public static string LookupString2373() => 
            Cache[3698] ?? Decode(3698, 53061, 2);

        public static string LookupString2374() => 
            Cache[3699] ?? Decode(3699, 53063, 24);

        public static string LookupString2375() => 
            Cache[3700] ?? Decode(3700, 53087, 29);

        public static string LookupString2376() => 
            Cache[3701] ?? Decode(3701, 53116, 8);

        public static string LookupString2377() => 
            Cache[3702] ?? Decode(3702, 53124, 9);

        /// <summary>
        /// After LookupString2377, names jump to 2527, 2996, 2997 and beyond, while slot numbers go
        /// on from 3703. 53124 + 9 from slot 3702 gives 53133.
        /// </summary>
        public static string LookupString2527() => 
            Cache[3703] ?? Decode(3703, 53133, 9);

        public static string LookupString2996() => 
            Cache[3704] ?? Decode(3704, 53142, 13);

        public static string LookupString2997() => 
            Cache[3705] ?? Decode(3705, 53155, 11);

        public static string LookupString3089() => 
            Cache[3706] ?? Decode(3706, 53166, 8);

        public static string LookupString3202() => 
            Cache[3707] ?? Decode(3707, 53174, 9);

        public static string LookupString3205() => 
            Cache[3708] ?? Decode(3708, 53183, 9);

        public static string LookupString3218() => 
            Cache[3709] ?? Decode(3709, 53192, 10);

        public static string LookupString3223() => 
            Cache[3710] ?? Decode(3710, 53202, 7);

        public static string LookupString3225() => 
            Cache[3711] ?? Decode(3711, 53209, 10);

        public static string LookupString3226() => 
            Cache[3712] ?? Decode(3712, 53219, 11);

        public static string LookupString3232() => 
            Cache[3713] ?? Decode(3713, 53230, 9);

        public static string LookupString3248() => 
            Cache[3714] ?? Decode(3714, 53239, 15);

        public static string LookupString3270() => 
            Cache[3715] ?? Decode(3715, 53254, 7);

        public static string LookupString3273() => 
            Cache[3716] ?? Decode(3716, 53261, 8);

        public static string LookupString3316() => 
            Cache[3717] ?? Decode(3717, 53269, 14);

        public static string LookupString3317() => 
            Cache[3718] ?? Decode(3718, 53283, 14);

        public static string LookupString3318() => 
            Cache[3719] ?? Decode(3719, 53297, 13);

        public static string LookupString3319() => 
            Cache[3720] ?? Decode(3720, 53310, 3);

        public static string LookupString3320() => 
            Cache[3721] ?? Decode(3721, 53313, 16);

        public static string LookupString3321() => 
            Cache[3722] ?? Decode(3722, 53329, 9);

        public static string LookupString3322() => 
            Cache[3723] ?? Decode(3723, 53338, 10);

        public static string LookupString3323() => 
            Cache[3724] ?? Decode(3724, 53348, 13);

        /// <summary>
        /// LookupString3383 reads slot 3725. The number 3383 is itself a slot in the 3376 to 3825
        /// range, but that slot is read by LookupString1275, not by this method.
        /// </summary>
        public static string LookupString3383() => 
            Cache[3725] ?? Decode(3725, 53361, 14);

        public static string LookupString3385() => 
            Cache[3726] ?? Decode(3726, 53375, 15);

        public static string LookupString3387() => 
            Cache[3727] ?? Decode(3727, 53390, 17);

        public static string LookupString3389() => 
            Cache[3728] ?? Decode(3728, 53407, 12);

        public static string LookupString3400() => 
            Cache[3729] ?? Decode(3729, 53419, 10);

        public static string LookupString3404() => 
            Cache[3730] ?? Decode(3730, 53429, 9);

        public static string LookupString3408() => 
            Cache[3731] ?? Decode(3731, 53438, 13);

        public static string LookupString3409() => 
            Cache[3732] ?? Decode(3732, 53451, 17);

        public static string LookupString3422() => 
            Cache[3733] ?? Decode(3733, 53468, 12);

        public static string LookupString3456() => 
            Cache[3734] ?? Decode(3734, 53480, 10);

        /// <summary>
        /// Starts a stretch of wider entries: 64 here, then 55, 70 and 37. 53480 + 10 from slot
        /// 3734 gives 53490.
        /// </summary>
        public static string LookupString3457() => 
            Cache[3735] ?? Decode(3735, 53490, 64);

        public static string LookupString3458() => 
            Cache[3736] ?? Decode(3736, 53554, 55);

        public static string LookupString3459() => 
            Cache[3737] ?? Decode(3737, 53609, 70);

        public static string LookupString3460() => 
            Cache[3738] ?? Decode(3738, 53679, 37);

        public static string LookupString3461() => 
            Cache[3739] ?? Decode(3739, 53716, 65);

        public static string LookupString3462() => 
            Cache[3740] ?? Decode(3740, 53781, 43);

        public static string LookupString3463() => 
            Cache[3741] ?? Decode(3741, 53824, 56);

        public static string LookupString3464() => 
            Cache[3742] ?? Decode(3742, 53880, 48);

        public static string LookupString3465() => 
            Cache[3743] ?? Decode(3743, 53928, 52);

        public static string LookupString3466() => 
            Cache[3744] ?? Decode(3744, 53980, 58);

        public static string LookupString3467() => 
            Cache[3745] ?? Decode(3745, 54038, 23);

        public static string LookupString3468() => 
            Cache[3746] ?? Decode(3746, 54061, 31);

        public static string LookupString3469() => 
            Cache[3747] ?? Decode(3747, 54092, 44);

        public static string LookupString3470() => 
            Cache[3748] ?? Decode(3748, 54136, 49);

        public static string LookupString3471() => 
            Cache[3749] ?? Decode(3749, 54185, 54);

        public static string LookupString3472() => 
            Cache[3750] ?? Decode(3750, 54239, 39);

        public static string LookupString3473() => 
            Cache[3751] ?? Decode(3751, 54278, 52);

        public static string LookupString3474() => 
            Cache[3752] ?? Decode(3752, 54330, 45);

        public static string LookupString3475() => 
            Cache[3753] ?? Decode(3753, 54375, 51);

        public static string LookupString3476() => 
            Cache[3754] ?? Decode(3754, 54426, 48);

        public static string LookupString3477() => 
            Cache[3755] ?? Decode(3755, 54474, 36);

        /// <summary>
        /// Passes 69 from 54510, reached as 54474 + 36 from slot 3755. The next call starts at
        /// 54579.
        /// </summary>
        public static string LookupString3478() => 
            Cache[3756] ?? Decode(3756, 54510, 69);

        public static string LookupString3479() => 
            Cache[3757] ?? Decode(3757, 54579, 59);

        public static string LookupString3480() => 
            Cache[3758] ?? Decode(3758, 54638, 55);

        public static string LookupString3481() => 
            Cache[3759] ?? Decode(3759, 54693, 24);

        public static string LookupString3482() => 
            Cache[3760] ?? Decode(3760, 54717, 39);

        public static string LookupString3483() => 
            Cache[3761] ?? Decode(3761, 54756, 17);

        public static string LookupString3484() => 
            Cache[3762] ?? Decode(3762, 54773, 8);

        public static string LookupString3485() => 
            Cache[3763] ?? Decode(3763, 54781, 9);

        public static string LookupString3486() => 
            Cache[3764] ?? Decode(3764, 54790, 10);

        public static string LookupString3487() => 
            Cache[3765] ?? Decode(3765, 54800, 8);

        public static string LookupString3488() => 
            Cache[3766] ?? Decode(3766, 54808, 7);

        public static string LookupString3489() => 
            Cache[3767] ?? Decode(3767, 54815, 49);

        public static string LookupString3490() => 
            Cache[3768] ?? Decode(3768, 54864, 17);

        public static string LookupString3491() => 
            Cache[3769] ?? Decode(3769, 54881, 17);

        public static string LookupString3492() => 
            Cache[3770] ?? Decode(3770, 54898, 35);

        public static string LookupString3493() => 
            Cache[3771] ?? Decode(3771, 54933, 37);

        public static string LookupString3494() => 
            Cache[3772] ?? Decode(3772, 54970, 6);

        public static string LookupString3495() => 
            Cache[3773] ?? Decode(3773, 54976, 38);

        public static string LookupString3496() => 
            Cache[3774] ?? Decode(3774, 55014, 16);

        public static string LookupString3497() => 
            Cache[3775] ?? Decode(3775, 55030, 36);

        public static string LookupString3498() => 
            Cache[3776] ?? Decode(3776, 55066, 17);

        public static string LookupString3499() => 
            Cache[3777] ?? Decode(3777, 55083, 13);

        public static string LookupString3500() => 
            Cache[3778] ?? Decode(3778, 55096, 47);

        public static string LookupString3501() => 
            Cache[3779] ?? Decode(3779, 55143, 18);

        public static string LookupString3502() => 
            Cache[3780] ?? Decode(3780, 55161, 38);

        public static string LookupString3503() => 
            Cache[3781] ?? Decode(3781, 55199, 36);

        public static string LookupString3504() => 
            Cache[3782] ?? Decode(3782, 55235, 11);

        public static string LookupString3505() => 
            Cache[3783] ?? Decode(3783, 55246, 35);

        public static string LookupString3506() => 
            Cache[3784] ?? Decode(3784, 55281, 44);

        public static string LookupString3507() => 
            Cache[3785] ?? Decode(3785, 55325, 37);

        public static string LookupString3508() => 
            Cache[3786] ?? Decode(3786, 55362, 39);

        public static string LookupString3509() => 
            Cache[3787] ?? Decode(3787, 55401, 31);

        public static string LookupString3510() => 
            Cache[3788] ?? Decode(3788, 55432, 7);

        public static string LookupString3511() => 
            Cache[3789] ?? Decode(3789, 55439, 7);

        public static string LookupString3512() => 
            Cache[3790] ?? Decode(3790, 55446, 35);

        /// <summary>
        /// Slot 3791 covers 55481 to 55538, and slot 3792's 62 continues to 55600.
        /// </summary>
        public static string LookupString3513() => 
            Cache[3791] ?? Decode(3791, 55481, 57);

        public static string LookupString3514() => 
            Cache[3792] ?? Decode(3792, 55538, 62);

        public static string LookupString3515() => 
            Cache[3793] ?? Decode(3793, 55600, 34);

        public static string LookupString3516() => 
            Cache[3794] ?? Decode(3794, 55634, 57);

        public static string LookupString3517() => 
            Cache[3795] ?? Decode(3795, 55691, 56);

        public static string LookupString3518() => 
            Cache[3796] ?? Decode(3796, 55747, 61);

        public static string LookupString3519() => 
            Cache[3797] ?? Decode(3797, 55808, 16);

        public static string LookupString3520() => 
            Cache[3798] ?? Decode(3798, 55824, 9);

        public static string LookupString3521() => 
            Cache[3799] ?? Decode(3799, 55833, 54);

        public static string LookupString3522() => 
            Cache[3800] ?? Decode(3800, 55887, 10);

        public static string LookupString3523() => 
            Cache[3801] ?? Decode(3801, 55897, 20);

        public static string LookupString3524() => 
            Cache[3802] ?? Decode(3802, 55917, 9);

        public static string LookupString3525() => 
            Cache[3803] ?? Decode(3803, 55926, 3);

        public static string LookupString3526() => 
            Cache[3804] ?? Decode(3804, 55929, 10);

        public static string LookupString3527() => 
            Cache[3805] ?? Decode(3805, 55939, 16);

        public static string LookupString3528() => 
            Cache[3806] ?? Decode(3806, 55955, 19);

        public static string LookupString3529() => 
            Cache[3807] ?? Decode(3807, 55974, 9);

        public static string LookupString3530() => 
            Cache[3808] ?? Decode(3808, 55983, 3);

        public static string LookupString3531() => 
            Cache[3809] ?? Decode(3809, 55986, 53);

        public static string LookupString3532() => 
            Cache[3810] ?? Decode(3810, 56039, 9);

        public static string LookupString3533() => 
            Cache[3811] ?? Decode(3811, 56048, 58);

        public static string LookupString3534() => 
            Cache[3812] ?? Decode(3812, 56106, 42);

        public static string LookupString3535() => 
            Cache[3813] ?? Decode(3813, 56148, 42);

        public static string LookupString3536() => 
            Cache[3814] ?? Decode(3814, 56190, 10);

        public static string LookupString3537() => 
            Cache[3815] ?? Decode(3815, 56200, 8);

        public static string LookupString3538() => 
            Cache[3816] ?? Decode(3816, 56208, 7);

        public static string LookupString3539() => 
            Cache[3817] ?? Decode(3817, 56215, 43);

        /// <summary>
        /// The last numbered method. Its 15 from 56258 ends at 56273, where JoystickStepKey starts,
        /// so the named methods carry on the same sequence.
        /// </summary>
        public static string LookupString3540() => 
            Cache[3818] ?? Decode(3818, 56258, 15);

        /// <summary>
        /// Built like the numbered methods: Cache[3819] first, else Decode(3819, 56273, 14). The
        /// end of that span, 56287, is LinkTexturePath's start.
        /// </summary>
        public static string JoystickStepKey() => 
            Cache[3819] ?? Decode(3819, 56273, 14);

        /// <summary>
        /// Reads slot 3820 and passes 18 from 56287. Despite its name, it gets its value the same
        /// way as the rest, by the slot read with a Decode fallback.
        /// </summary>
        public static string LinkTexturePath() => 
            Cache[3820] ?? Decode(3820, 56287, 18);

        /// <summary>
        /// 56287 + 18 from LinkTexturePath gives 56305 here. With 6 the span ends at 56311.
        /// </summary>
        public static string GatePromptTitle() => 
            Cache[3821] ?? Decode(3821, 56305, 6);

        /// <summary>
        /// Has the same third argument as GatePromptTitle, 6, so the two starts are six apart:
        /// 56305 and 56311.
        /// </summary>
        public static string WashPromptTitle() => 
            Cache[3822] ?? Decode(3822, 56311, 6);

        /// <summary>
        /// Reads slot 3823 and, on a miss, passes 40 from 56317. That ends at 56357,
        /// CabChangePromptTitle's start.
        /// </summary>
        public static string WashPromptText() => 
            Cache[3823] ?? Decode(3823, 56317, 40);

        /// <summary>
        /// Slot 3824 with 19 from 56357. The sum, 56376, is what CabChangePromptText passes.
        /// </summary>
        public static string CabChangePromptTitle() => 
            Cache[3824] ?? Decode(3824, 56357, 19);

        /// <summary>
        /// The last method: slot 3825 and, on a null, Decode(3825, 56376, 53). The end value 56429
        /// is the highest that any call here reaches.
        /// </summary>
        public static string CabChangePromptText() => 
            Cache[3825] ?? Decode(3825, 56376, 53);
    }
}
