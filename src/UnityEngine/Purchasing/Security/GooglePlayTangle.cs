namespace UnityEngine.Purchasing.Security {
    public class GooglePlayTangle
    {
        public GooglePlayTangle()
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
        private static byte[] data = System.Convert.FromBase64String("XH0qVRfLXBhSfMZ9M0iobMROUnmoBFIk3Xtb+29b+vQVBnbelS18jLDNZaJZoTjR9VcijI+dk6hwVNyMwMY0Nx14HYoMOzMjQqLPX+yukeiCm6oaB/IPMj+rFITnya30TEcn4qHjRdfQZcmX7JRzgpdy8QI6rEL84GNtYlLgY2hg4GNjYvPAXatT4mxqDhZKvQA9hmWR/yjKRDwx3iRbAh1b+xZFs2cUMT4YGZ7Cw8H4NWwvsZCm/l6sYYqaD1s6f175jpPZjXBS4GNAUm9ka0jkKuSVb2NjY2diYVKxldhARQ1bJj6ea9fVYN9WcMw10Gz2GYGzdcJoZFonvo3v3oUhGIH9gSpcBDOtSIYhuyHMaxHxTfld8dk4NqvBj74ZEWBhY2Jj");
        private static int[] order = new int[] { 6,11,5,12,10,12,11,8,9,9,11,13,12,13,14 };
        private static int key = 98;

        public static readonly bool IsPopulated = true;
    }
}
