namespace Drarivan.FormDirectorSdk
{
    /// <summary>
    /// This class accumulates the CRC-32 hash function, which is polynomial division.
    /// </summary>
    internal class CrcAccumulator
    {
        /// <summary>
        /// Gets the governing CRC-32 table.
        /// </summary>
        /// <remarks>This CRC hash function uses a table to look up dividends for increased efficiency.</remarks>
        private static readonly uint[] crc32 =
        {
            0u, 1946940245u, 3893880490u, 2619086335u,
            123586581u, 1935031104u, 4014616255u, 2604785130u,
            247173162u, 2058380159u, 3870062208u, 2460452309u,
            166090815u, 2112727914u, 3790716565u, 2516209088u,
            494346324u, 1769788161u, 4116760318u, 2171286955u,
            439019585u, 1847663380u, 4064087787u, 2251750846u,
            332181630u, 1741112107u, 4225455828u, 2412815745u,
            345077867u, 1620740926u, 4236680897u, 2290970004u,
            988692648u, 1323676669u, 3539576322u, 2800899415u,
            1035176125u, 1236827112u, 3584323095u, 2712640834u,
            878039170u, 1079911383u, 3695326760u, 2823406973u,
            856168599u, 1191439298u, 3676307005u, 2937326952u,
            664363260u, 1402114985u, 3482224214u, 3146085635u,
            549759209u, 1422875580u, 3369291331u, 3168320790u,
            690155734u, 1562968963u, 3241481852u, 3040797993u,
            780089539u, 1517603734u, 3328761449u, 2992844092u,

            1977385296u, 30896645u, 2647353338u, 3921712303u,
            1921075525u, 109754896u, 2593566703u, 4003290298u,
            2070352250u, 258794031u, 2473654224u, 3883598981u,
            2084231535u, 137439802u, 2485993413u, 3760639120u,
            1756078340u, 480268881u, 2159822766u, 4105680123u,
            1878419729u, 469604932u, 2279706555u, 4092230894u,
            1712337198u, 303809147u, 2382878596u, 4195099857u,
            1632500027u, 356911726u, 2304384913u, 4250004676u,
            1328726520u, 993604269u, 2804229970u, 3543061511u,
            1215236589u, 1013250744u, 2692280135u, 3564313618u,
            1099518418u, 897753735u, 2845751160u, 3717547053u,
            1188338119u, 853502610u, 2932047725u, 3670576184u,
            1380311468u, 642650873u, 3125937926u, 3462001747u,
            1427646905u, 554949356u, 3171929875u, 3372497990u,
            1560179078u, 687178451u, 3035207468u, 3236062329u,
            1537456531u, 799558342u, 3014942521u, 3351227500u,

            3954770592u, 2679304693u, 61793290u, 2007308127u,
            3974417077u, 2565814752u, 83045407u, 1895358282u,
            3842151050u, 2433311199u, 219509792u, 2032043893u,
            3797899935u, 2522130890u, 172538933u, 2118340448u,
            4140704500u, 2194002337u, 517588062u, 1792161547u,
            4053002977u, 2241337780u, 428084299u, 1838153502u,
            4168463070u, 2357084555u, 274879604u, 1684645665u,
            4280842955u, 2334362014u, 390044769u, 1664380724u,
            3512156680u, 2774315357u, 960537762u, 1296783351u,
            3591014941u, 2718005576u, 1042115767u, 1242996706u,
            3756839458u, 2884051319u, 939209864u, 1139853277u,
            3635485239u, 2897930594u, 816250013u, 1152192456u,
            3424674396u, 3089862921u, 607618294u, 1346140067u,
            3414010441u, 3212204316u, 594169059u, 1466023862u,
            3265000054u, 3062890787u, 713823452u, 1585964937u,
            3318102627u, 2983053622u, 768728265u, 1507471260u,

            2657453040u, 3933106341u, 1987208538u, 41522703u,
            2570603493u, 3979589808u, 1898949967u, 86269466u,
            2430473178u, 3839221903u, 2026501488u, 214042149u,
            2542001103u, 3817351322u, 2140421477u, 195022384u,
            2199036836u, 4145631473u, 1795507470u, 521057883u,
            2219797425u, 4031027428u, 1817742619u, 408125006u,
            2376676238u, 4188192987u, 1707005220u, 297084529u,
            2331311003u, 4278126798u, 1659051313u, 384364132u,
            2760622936u, 3498061837u, 1285301746u, 949474983u,
            2748713805u, 3621648408u, 1271000551u, 1070210738u,
            2855293810u, 3728449575u, 1109898712u, 908871309u,
            2909641575u, 3647367218u, 1165655501u, 829525656u,
            3120358156u, 3455520857u, 1374356902u, 635500275u,
            3198233369u, 3400194124u, 1454820787u, 582827750u,
            3074913062u, 3276570739u, 1599116684u, 727410393u,
            2954541875u, 3289466982u, 1477270937u, 738635468u
        };

        /// <summary>
        /// Initializes a new accumulator with a zero CRC.
        /// </summary>
        public CrcAccumulator()
        {
            // The accumulator starts from 0 with no pre- or post-inversion, so results differ from
            // the common CRC-32 that starts at 0xFFFFFFFF.
            Crc = 0;
        }

        /// <summary>
        /// Gets the resulting value of the CRC-32 hash.
        /// </summary>
        public uint Crc { get; protected set; }

        /// <summary>
        /// Resets the CRC-32 back to its default state.
        /// </summary>
        public void Reset()
        {
            Crc = 0;
        }

        /// <summary>
        /// Accumulates the CRC-32 with the specified char.
        /// </summary>
        /// <param name="value">The char to divide by.</param>
        /// <returns>The CRC-32.</returns>
        /// <remarks>To convert the result from a uint to an 8-character hex string,
        /// use result.ToString("X8").
        /// </remarks>
        public uint Accumulate(char value)
        {
            // Each char is fed as two bytes, high byte first. For 'A' (0x0041), 0x00 is processed
            // and then 0x41.
            return Accumulate((uint)value, 2);
        }

        /// <summary>
        /// Accumulates the CRC-32 with the specified string.
        /// </summary>
        /// <param name="value">The string to divide by.</param>
        /// <returns>The CRC-32.</returns>
        /// <remarks>To convert the result from a uint to an 8-character hex string,
        /// use result.ToString("X8").
        /// </remarks>
        public uint Accumulate(string value)
        {
            // A null string throws NullReferenceException here. An empty string leaves Crc
            // unchanged.
            foreach (char c in value)
            {
                Accumulate(c);
            }
            return Crc;
        }

        /// <summary>
        /// Accumulates the CRC-32 with the specified value.
        /// </summary>
        /// <param name="value">The value to divide by.</param>
        /// <param name="size">The number of bytes wide that the value is.</param>
        /// <returns>The CRC-32.</returns>
        private uint Accumulate(uint value, int size)
        {
            // Table-driven, with the least significant byte first. Crc / 256 is an unsigned right
            // shift by 8, and the table entry for the low byte of (byte ^ Crc) is XORed in.
            unchecked
            {
                for (int i = size - 1; i >= 0; i--)
                {
                    // For i = 1 the shift is 8, taking the high byte. The & 0xFF on the next line
                    // masks off any higher bits.
                    uint shifted = value >> (8 * i);
                    uint index = (shifted ^ Crc) & 0xFF;
                    Crc = (Crc / 256) ^ crc32[index];
                }
            }
            return Crc;
        }
    }
}
