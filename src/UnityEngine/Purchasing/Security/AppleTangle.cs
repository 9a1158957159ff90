namespace UnityEngine.Purchasing.Security {
    public class AppleTangle
    {
        public AppleTangle()
        {
        }

        /// <summary>
        /// Callers should still handle null, since a false IsPopulated returns it. Otherwise the
        /// result depends only on data, order and key, so changing any one of them changes the
        /// returned bytes.
        /// </summary>
        public static byte[] Data() {
        	if (IsPopulated == false)
        		return null;
            return Obfuscator.DeObfuscate(data, order, key);
        }
        /// <summary>
        /// Decoded from Base64 once, at type initialization, and never returned as it stands;
        /// callers see it only through Data.
        /// </summary>
        private static byte[] data = System.Convert.FromBase64String("8WPDDdW31uQ2ADBLR/AnoOIoNcNWIoDcyzTbKyfxKJUqXNrd7wlfUk/OphKk+sxylk1x4yCbjQGZoJtC+P2r4/D66Prq1S6XuWqI9wAKlXOH3p+NjYuTm43en52dm46Kn5Cdm7cmiGHN6ptfiWo30/z9//7/XXz/jpKb3qyRkYrevb/O4OnzzsjOysyay93rteun401qCQhiYDGuRD+mrn7q1S6XuWqI9wAKlXPQvlgJubOBkpvet5Cd0M/Yztr4/av69e3jv45LxFMK8fD+bPVP3+jQiivC8yWc6CfIgT95qydZZ0fMvAUmK49ggF+sl5iXnZ+Kl5GQ3r+LipaRjJeKh8+sm5KXn5Cdm96RkN6KlpeN3p2bjN6fkJrenZuMipeYl52fipeRkN6OzcikzpzP9c73+P2r+vjt/Kutz+2Bv1ZmBy80mGLale8uXUUa5dQ94XGNf5445aX30WxMBrq2Dp7GYOsLSeVDbbza7NQ58eNIs2KgnTa1fum7gOGyla5ov3c6ipz17n2/ec10f4TOfP+IzvD4/avj8f//Afr6/fz/zu/4/av69O30v46Okpvet5Cd0M/IZ7LThkkTcmUiDYllDIgsic6xP858+kXOfP1dXv38//z8//zO8/j32M7a+P2r+vXt47+OjpKb3r2bjIr6+O38q63P7c7v+P2r+vTt9L+OjuF7fXvlZ8O5yQxXZb5w0ipPbuwmPp3NiQnE+dKoFSTx3/AkRI3nsUs354wLo/ArgaFlDNv9RKtxs6PzD9ocFS9JjiHxux/ZNA+ThhMZS+npfP/++PfUeLZ4CZ2a+//OfwzO1PiJidCfjo6Sm9CdkZPRn46Okpudn5lx9kreCTVS0t6RjkjB/85ySb0x8/j31Hi2eAnz///7+/79fP///qKMn52Kl52b3o2Kn4qbk5uQio3QzsPYmd50zZQJ83wxIBVd0QetlKWa4W8l4LmuFfsToId60xXIXKmyqxL21fj/+/v5/P/o4JaKio6NxNHRiUAKjWUQLJrxNYexyiZcwAeGAZU29qDOfP/v+P2r4976fP/2znz/+s7QvlgJubOB9qDO4fj9q+Pd+ubO6OjO6vj9q/r97fO/jo6Sm96skZGKipaRjJeKh8/ozur4/av6/e3zv45153cgB7WSC/lV3M78FubABq73LZySm96Nip+Qmp+Mmt6Km4yTjd6f+RKDx311rd4txjpPQWSx9JUB1QLUeLZ4CfP///v7/s6cz/XO9/j9q/v+/Xz/8f7OfP/0/Hz///4ab1f3a2CE8lq5daUq6MnNNTrxszDqly9VXY9sua2rP1HRv00GBR2OMxhdspCa3p2RkJqXipeRkI3ekZjei42b0t6dm4yKl5iXnZ+Km96OkZKXnYfevb/OfP/czvP499R4tngJ8////46Sm969m4yKl5iXnZ+Kl5GQ3r+Ly8zPys7NyKTp883LzszOx8zPys6nWfv3gum+qO/gii1Jdd3FuV0rkfjO8fj9q+Pt//8B+vvO/f//Ac7j0c5/Pfj21fj/+/v5/PzOf0jkf02Kl5iXnZ+Km96ch96fkIfejp+Mit6RmN6KlpveipabkN6fjo6Sl52frlR0KyQaAi73+clOi4vf");
        private static int[] order = new int[] { 22,54,26,30,40,27,6,20,32,30,23,58,58,38,45,32,17,55,59,25,28,30,48,48,48,26,49,57,49,53,34,36,34,47,46,56,46,56,50,47,46,58,57,55,57,51,54,51,59,59,55,57,55,54,59,55,59,59,59,59,60 };
        private static int key = 254;

        public static readonly bool IsPopulated = true;
    }
}
