namespace Resources
{
    internal partial class StringTable
    {
        public static string LookupString845() => 
            Cache[845] ?? Decode(845, 12110, 4);

        public static string LookupString846() => 
            Cache[846] ?? Decode(846, 12114, 29);

        public static string LookupString847() => 
            Cache[847] ?? Decode(847, 12143, 4);

        public static string LookupString848() => 
            Cache[848] ?? Decode(848, 12147, 29);

        public static string LookupString849() => 
            Cache[849] ?? Decode(849, 12176, 4);

        public static string LookupString850() => 
            Cache[850] ?? Decode(850, 12180, 29);

        public static string LookupString851() => 
            Cache[851] ?? Decode(851, 12209, 2);

        public static string LookupString852() => 
            Cache[852] ?? Decode(852, 12211, 27);

        public static string LookupString853() => 
            Cache[853] ?? Decode(853, 12238, 2);

        public static string LookupString854() => 
            Cache[854] ?? Decode(854, 12240, 27);

        public static string LookupString855() => 
            Cache[855] ?? Decode(855, 12267, 2);

        public static string LookupString856() => 
            Cache[856] ?? Decode(856, 12269, 27);

        public static string LookupString857() => 
            Cache[857] ?? Decode(857, 12296, 3);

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

        public static string LookupString865() => 
            Cache[865] ?? Decode(865, 12414, 3);

        public static string LookupString866() => 
            Cache[866] ?? Decode(866, 12417, 28);

        public static string LookupString867() => 
            Cache[867] ?? Decode(867, 12445, 3);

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

        public static string LookupString887() => 
            Cache[887] ?? Decode(887, 12743, 4);

        public static string LookupString888() => 
            Cache[888] ?? Decode(888, 12747, 34);

        public static string LookupString889() => 
            Cache[889] ?? Decode(889, 12781, 9);

        public static string LookupString890() => 
            Cache[890] ?? Decode(890, 12790, 7);

        public static string LookupString891() => 
            Cache[891] ?? Decode(891, 12797, 9);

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

        public static string LookupString1081() => 
            Cache[1081] ?? Decode(1081, 14438, 24);

        public static string LookupString1082() => 
            Cache[1082] ?? Decode(1082, 14462, 7);

        public static string LookupString1083() => 
            Cache[1083] ?? Decode(1083, 14469, 11);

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

        public static string LookupString1232() => 
            Cache[1232] ?? Decode(1232, 18592, 216);

        public static string LookupString1233() => 
            Cache[1233] ?? Decode(1233, 18808, 92);

        public static string LookupString1234() => 
            Cache[1234] ?? Decode(1234, 18900, 160);

        public static string LookupString1235() => 
            Cache[1235] ?? Decode(1235, 19060, 2);

        public static string LookupString1236() => 
            Cache[1236] ?? Decode(1236, 19062, 2);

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

        public static string LookupString1246() => 
            Cache[1246] ?? Decode(1246, 19941, 232);

        public static string LookupString1247() => 
            Cache[1247] ?? Decode(1247, 20173, 67);

        public static string LookupString1248() => 
            Cache[1248] ?? Decode(1248, 20240, 65);

        public static string LookupString1249() => 
            Cache[1249] ?? Decode(1249, 20305, 145);

        public static string LookupString1250() => 
            Cache[1250] ?? Decode(1250, 20450, 62);
    }
}
