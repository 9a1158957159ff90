namespace UnityEngine.Purchasing.Security {
    public class UnityChannelTangle
    {
        public UnityChannelTangle()
        {
        }

        /// <summary>
        /// Same decode as the Apple holder. Returns null only when IsPopulated is false, and
        /// decodes again on every call.
        /// </summary>
        public static byte[] Data() {
        	if (IsPopulated == false)
        		return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
        /// <summary>
        /// Data, order and key go to the decode together, so replace them as one set.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("gmWeLKXSBwQs1wuusnxADcYIvKhcfV+s5fSRVsb4BA7DV2WXALLwt9WcIOQTYJmvuO4KM3o7xdqaw5p15VfU9+XY09z/U51TItjU1NTQ1dZTpteDjQbSuQcGAo5V9EqDoJl2zH9hVl4e8dY+UndqUMjaB79+nFnoLzvNk2Pw2UgbE6c8MmhDxhyF87y/5RbXggVs3w6xLnBeddlMEmymgVfU2tXlV9Tf11fU1NUU0HxeHdRfwa3i4a2EHb0iQC5gKvD+6UIHH3NqPlFBTAs3c2JHOJJdlcKjIV5oQBWqYJENJnU9qsaSQMjV1Cr6PI08UWmXDa3TRmPuqXYg4ahVOmM9EZW4D+o3tuOgDL2kRnjTMvIcYQtdLJhw2SX0gnxWgNfW1NXU");
        private static int[] order = new int[] { 12,7,8,12,10,9,8,13,13,12,12,12,13,13,14 };
        private static int key = 213;

        public static readonly bool IsPopulated = true;
    }
}
