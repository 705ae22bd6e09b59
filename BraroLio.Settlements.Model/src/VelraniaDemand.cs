/*
 * Maps one row of a demand CSV read or written with CsvHelper: a case number, a settlement date,
 * 288 decimal values in separately named properties VAL001 to VAL288, and four trailing text
 * columns. Under CsvHelper's default mapping each property binds to the header of the same name,
 * so the file's headers must match these names as written. Column order in the file does not
 * matter on read. There is no array or indexer over the values, so code that totals or iterates
 * them must name each property or use reflection.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model
{
    public class VelraniaDemand
    {
        /// <summary>
        /// The constructor is explicit but empty, so all defaults come from the declarations:
        /// CASEID and every VAL start at 0, SETTD at DateTime.MinValue, and the strings at empty.
        /// </summary>
        public VelraniaDemand() { }

        /// <summary>
        /// CASEID is an int column, so a blank or non-integer cell fails conversion of the row.
        /// </summary>
        public int CASEID { get; set; }

        /// <summary>
        /// The format puts the day before the month, so 03/04/yyyy reads as day 3 of month 4. Text
        /// in any other layout, such as year first, fails to convert, and the same format is
        /// applied when writing.
        /// </summary>
        [Format("dd/MM/yyyy")]
        public DateTime SETTD { get; set; }

        /// <summary>
        /// Each VAL column is a non-nullable decimal, so an empty cell fails conversion instead of
        /// becoming 0.
        /// </summary>
        public decimal VAL001 { get; set; }
        /// <summary>
        /// The three-digit padding must also appear in the file's headers; a header VAL2 would not
        /// match VAL002.
        /// </summary>
        public decimal VAL002 { get; set; }
        public decimal VAL003 { get; set; }
        public decimal VAL004 { get; set; }
        public decimal VAL005 { get; set; }
        public decimal VAL006 { get; set; }
        public decimal VAL007 { get; set; }
        public decimal VAL008 { get; set; }
        public decimal VAL009 { get; set; }
        public decimal VAL010 { get; set; }
        public decimal VAL011 { get; set; }
        public decimal VAL012 { get; set; }
        public decimal VAL013 { get; set; }
        public decimal VAL014 { get; set; }
        public decimal VAL015 { get; set; }
        public decimal VAL016 { get; set; }
        public decimal VAL017 { get; set; }
        public decimal VAL018 { get; set; }
        public decimal VAL019 { get; set; }
        public decimal VAL020 { get; set; }
        public decimal VAL021 { get; set; }
        public decimal VAL022 { get; set; }
        public decimal VAL023 { get; set; }
        public decimal VAL024 { get; set; }
        public decimal VAL025 { get; set; }
        public decimal VAL026 { get; set; }
        public decimal VAL027 { get; set; }
        public decimal VAL028 { get; set; }
        public decimal VAL029 { get; set; }
        public decimal VAL030 { get; set; }
        public decimal VAL031 { get; set; }
        public decimal VAL032 { get; set; }
        public decimal VAL033 { get; set; }
        public decimal VAL034 { get; set; }
        public decimal VAL035 { get; set; }
        public decimal VAL036 { get; set; }
        public decimal VAL037 { get; set; }
        public decimal VAL038 { get; set; }
        public decimal VAL039 { get; set; }
        public decimal VAL040 { get; set; }
        public decimal VAL041 { get; set; }
        public decimal VAL042 { get; set; }
        public decimal VAL043 { get; set; }
        public decimal VAL044 { get; set; }
        public decimal VAL045 { get; set; }
        public decimal VAL046 { get; set; }
        public decimal VAL047 { get; set; }
        public decimal VAL048 { get; set; }
        public decimal VAL049 { get; set; }
        public decimal VAL050 { get; set; }
        public decimal VAL051 { get; set; }
        public decimal VAL052 { get; set; }
        public decimal VAL053 { get; set; }
        public decimal VAL054 { get; set; }
        public decimal VAL055 { get; set; }
        public decimal VAL056 { get; set; }
        public decimal VAL057 { get; set; }
        public decimal VAL058 { get; set; }
        public decimal VAL059 { get; set; }
        public decimal VAL060 { get; set; }
        public decimal VAL061 { get; set; }
        public decimal VAL062 { get; set; }
        public decimal VAL063 { get; set; }
        public decimal VAL064 { get; set; }
        public decimal VAL065 { get; set; }
        public decimal VAL066 { get; set; }
        public decimal VAL067 { get; set; }
        public decimal VAL068 { get; set; }
        public decimal VAL069 { get; set; }
        public decimal VAL070 { get; set; }
        public decimal VAL071 { get; set; }
        public decimal VAL072 { get; set; }
        public decimal VAL073 { get; set; }
        public decimal VAL074 { get; set; }
        public decimal VAL075 { get; set; }
        public decimal VAL076 { get; set; }
        public decimal VAL077 { get; set; }
        public decimal VAL078 { get; set; }
        public decimal VAL079 { get; set; }
        public decimal VAL080 { get; set; }
        public decimal VAL081 { get; set; }
        public decimal VAL082 { get; set; }
        public decimal VAL083 { get; set; }
        public decimal VAL084 { get; set; }
        public decimal VAL085 { get; set; }
        public decimal VAL086 { get; set; }
        public decimal VAL087 { get; set; }
        public decimal VAL088 { get; set; }
        public decimal VAL089 { get; set; }
        public decimal VAL090 { get; set; }
        public decimal VAL091 { get; set; }
        public decimal VAL092 { get; set; }
        public decimal VAL093 { get; set; }
        public decimal VAL094 { get; set; }
        public decimal VAL095 { get; set; }
        public decimal VAL096 { get; set; }
        public decimal VAL097 { get; set; }
        public decimal VAL098 { get; set; }
        public decimal VAL099 { get; set; }
        public decimal VAL100 { get; set; }
        public decimal VAL101 { get; set; }
        public decimal VAL102 { get; set; }
        public decimal VAL103 { get; set; }
        public decimal VAL104 { get; set; }
        public decimal VAL105 { get; set; }
        public decimal VAL106 { get; set; }
        public decimal VAL107 { get; set; }
        public decimal VAL108 { get; set; }
        public decimal VAL109 { get; set; }
        public decimal VAL110 { get; set; }
        public decimal VAL111 { get; set; }
        public decimal VAL112 { get; set; }
        public decimal VAL113 { get; set; }
        public decimal VAL114 { get; set; }
        public decimal VAL115 { get; set; }
        public decimal VAL116 { get; set; }
        public decimal VAL117 { get; set; }
        public decimal VAL118 { get; set; }
        public decimal VAL119 { get; set; }
        public decimal VAL120 { get; set; }
        public decimal VAL121 { get; set; }
        public decimal VAL122 { get; set; }
        public decimal VAL123 { get; set; }
        public decimal VAL124 { get; set; }
        public decimal VAL125 { get; set; }
        public decimal VAL126 { get; set; }
        public decimal VAL127 { get; set; }
        public decimal VAL128 { get; set; }
        public decimal VAL129 { get; set; }
        public decimal VAL130 { get; set; }
        public decimal VAL131 { get; set; }
        public decimal VAL132 { get; set; }
        public decimal VAL133 { get; set; }
        public decimal VAL134 { get; set; }
        public decimal VAL135 { get; set; }
        public decimal VAL136 { get; set; }
        public decimal VAL137 { get; set; }
        public decimal VAL138 { get; set; }
        public decimal VAL139 { get; set; }
        public decimal VAL140 { get; set; }
        public decimal VAL141 { get; set; }
        public decimal VAL142 { get; set; }
        public decimal VAL143 { get; set; }
        public decimal VAL144 { get; set; }
        /// <summary>
        /// VAL001 through VAL288 run in unbroken sequence, so a loop that forms "VAL" plus a
        /// three-digit number from 1 to 288 reaches every one; for example, 145 gives VAL145.
        /// </summary>
        public decimal VAL145 { get; set; }
        public decimal VAL146 { get; set; }
        public decimal VAL147 { get; set; }
        public decimal VAL148 { get; set; }
        public decimal VAL149 { get; set; }
        public decimal VAL150 { get; set; }
        public decimal VAL151 { get; set; }
        public decimal VAL152 { get; set; }
        public decimal VAL153 { get; set; }
        public decimal VAL154 { get; set; }
        public decimal VAL155 { get; set; }
        public decimal VAL156 { get; set; }
        public decimal VAL157 { get; set; }
        public decimal VAL158 { get; set; }
        public decimal VAL159 { get; set; }
        public decimal VAL160 { get; set; }
        public decimal VAL161 { get; set; }
        public decimal VAL162 { get; set; }
        public decimal VAL163 { get; set; }
        public decimal VAL164 { get; set; }
        public decimal VAL165 { get; set; }
        public decimal VAL166 { get; set; }
        public decimal VAL167 { get; set; }
        public decimal VAL168 { get; set; }
        public decimal VAL169 { get; set; }
        public decimal VAL170 { get; set; }
        public decimal VAL171 { get; set; }
        public decimal VAL172 { get; set; }
        public decimal VAL173 { get; set; }
        public decimal VAL174 { get; set; }
        public decimal VAL175 { get; set; }
        public decimal VAL176 { get; set; }
        public decimal VAL177 { get; set; }
        public decimal VAL178 { get; set; }
        public decimal VAL179 { get; set; }
        public decimal VAL180 { get; set; }
        public decimal VAL181 { get; set; }
        public decimal VAL182 { get; set; }
        public decimal VAL183 { get; set; }
        public decimal VAL184 { get; set; }
        public decimal VAL185 { get; set; }
        public decimal VAL186 { get; set; }
        public decimal VAL187 { get; set; }
        public decimal VAL188 { get; set; }
        public decimal VAL189 { get; set; }
        public decimal VAL190 { get; set; }
        public decimal VAL191 { get; set; }
        public decimal VAL192 { get; set; }
        public decimal VAL193 { get; set; }
        public decimal VAL194 { get; set; }
        public decimal VAL195 { get; set; }
        public decimal VAL196 { get; set; }
        public decimal VAL197 { get; set; }
        public decimal VAL198 { get; set; }
        public decimal VAL199 { get; set; }
        public decimal VAL200 { get; set; }
        public decimal VAL201 { get; set; }
        public decimal VAL202 { get; set; }
        public decimal VAL203 { get; set; }
        public decimal VAL204 { get; set; }
        public decimal VAL205 { get; set; }
        public decimal VAL206 { get; set; }
        public decimal VAL207 { get; set; }
        public decimal VAL208 { get; set; }
        public decimal VAL209 { get; set; }
        public decimal VAL210 { get; set; }
        public decimal VAL211 { get; set; }
        public decimal VAL212 { get; set; }
        public decimal VAL213 { get; set; }
        public decimal VAL214 { get; set; }
        public decimal VAL215 { get; set; }
        public decimal VAL216 { get; set; }
        public decimal VAL217 { get; set; }
        public decimal VAL218 { get; set; }
        public decimal VAL219 { get; set; }
        public decimal VAL220 { get; set; }
        public decimal VAL221 { get; set; }
        public decimal VAL222 { get; set; }
        public decimal VAL223 { get; set; }
        public decimal VAL224 { get; set; }
        public decimal VAL225 { get; set; }
        public decimal VAL226 { get; set; }
        public decimal VAL227 { get; set; }
        public decimal VAL228 { get; set; }
        public decimal VAL229 { get; set; }
        public decimal VAL230 { get; set; }
        public decimal VAL231 { get; set; }
        public decimal VAL232 { get; set; }
        public decimal VAL233 { get; set; }
        public decimal VAL234 { get; set; }
        public decimal VAL235 { get; set; }
        public decimal VAL236 { get; set; }
        public decimal VAL237 { get; set; }
        public decimal VAL238 { get; set; }
        public decimal VAL239 { get; set; }
        public decimal VAL240 { get; set; }
        public decimal VAL241 { get; set; }
        public decimal VAL242 { get; set; }
        public decimal VAL243 { get; set; }
        public decimal VAL244 { get; set; }
        public decimal VAL245 { get; set; }
        public decimal VAL246 { get; set; }
        public decimal VAL247 { get; set; }
        public decimal VAL248 { get; set; }
        public decimal VAL249 { get; set; }
        public decimal VAL250 { get; set; }
        public decimal VAL251 { get; set; }
        public decimal VAL252 { get; set; }
        public decimal VAL253 { get; set; }
        public decimal VAL254 { get; set; }
        public decimal VAL255 { get; set; }
        public decimal VAL256 { get; set; }
        public decimal VAL257 { get; set; }
        public decimal VAL258 { get; set; }
        public decimal VAL259 { get; set; }
        public decimal VAL260 { get; set; }
        public decimal VAL261 { get; set; }
        public decimal VAL262 { get; set; }
        public decimal VAL263 { get; set; }
        public decimal VAL264 { get; set; }
        public decimal VAL265 { get; set; }
        public decimal VAL266 { get; set; }
        public decimal VAL267 { get; set; }
        public decimal VAL268 { get; set; }
        public decimal VAL269 { get; set; }
        public decimal VAL270 { get; set; }
        public decimal VAL271 { get; set; }
        public decimal VAL272 { get; set; }
        public decimal VAL273 { get; set; }
        public decimal VAL274 { get; set; }
        public decimal VAL275 { get; set; }
        public decimal VAL276 { get; set; }
        public decimal VAL277 { get; set; }
        public decimal VAL278 { get; set; }
        public decimal VAL279 { get; set; }
        public decimal VAL280 { get; set; }
        public decimal VAL281 { get; set; }
        public decimal VAL282 { get; set; }
        public decimal VAL283 { get; set; }
        public decimal VAL284 { get; set; }
        public decimal VAL285 { get; set; }
        public decimal VAL286 { get; set; }
        public decimal VAL287 { get; set; }
        /// <summary>
        /// VAL288 is the last value column, so a name built past it, such as VAL289, matches no
        /// property.
        /// </summary>
        public decimal VAL288 { get; set; }

        /// <summary>
        /// The text columns come after the values. None of the properties here carries [Optional],
        /// so each one must be present in the file's header on read.
        /// </summary>
        public string SWAP_CONTRACT { get; set; } = string.Empty;

        /// <summary>
        /// TNI is held as raw text with no format or validation, and an empty cell gives an empty
        /// string rather than null.
        /// </summary>
        public string TNI { get; set; } = string.Empty;

        public string IFLG { get; set; } = string.Empty;

        /// <summary>
        /// Name is the only mixed-case property, and the default header match is case-sensitive, so
        /// the column must be headed Name exactly, not NAME.
        /// </summary>
        public string Name { get; set; } = string.Empty;
    }
}
