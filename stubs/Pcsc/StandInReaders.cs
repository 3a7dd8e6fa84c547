// Part of the PC/SC stand-in (see Smartcard.cs): the readers and cards, read from a folder.
// PCSC_STANDIN_DIR names the folder; each subfolder is a reader of that name. An optional file
// reader.txt in it holds key=value lines for serial, vendor, type and version (hex); a card is in
// the reader while the subfolder holds a .DDD card image.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace syrotor.smartcard.api.Smartcard
{
    internal static class StandInReaders
    {
        private static readonly Dictionary<string, StandInCard> _cards = new Dictionary<string, StandInCard>();

        internal static string Folder
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("PCSC_STANDIN_DIR");
                return !string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir) ? dir : null;
            }
        }

        internal static List<string> ReaderNames()
        {
            var dir = Folder;
            if (dir == null) return new List<string>();
            return Directory.GetDirectories(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        internal static bool Exists(string reader)
        {
            return Folder != null && !string.IsNullOrEmpty(reader) && Directory.Exists(Path.Combine(Folder, reader));
        }

        internal static Dictionary<string, string> GetAttributes(string reader)
        {
            var result = new Dictionary<string, string> { { "serial", reader }, { "vendor", "Stand-in" }, { "type", "PCSC stand-in" }, { "version", "0100" } };
            var file = Path.Combine(Folder ?? "", reader, "reader.txt");
            if (File.Exists(file))
            {
                foreach (var line in File.ReadAllLines(file))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0) result[line.Substring(0, eq).Trim().ToLowerInvariant()] = line.Substring(eq + 1).Trim();
                }
            }
            return result;
        }

        /// <summary>
        /// The card in the reader, or null. The same card object is kept while its image stays in
        /// place.
        /// </summary>
        internal static StandInCard GetCard(string reader)
        {
            lock (_cards)
            {
                string image = null;
                if (Exists(reader))
                    image = Directory.GetFiles(Path.Combine(Folder, reader)).Where(f => f.EndsWith(".ddd", StringComparison.OrdinalIgnoreCase)).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
                StandInCard card;
                if (image == null)
                {
                    _cards.Remove(reader);
                    return null;
                }
                if (!_cards.TryGetValue(reader, out card) || card.ImagePath != image)
                {
                    try { card = new StandInCard(image, File.ReadAllBytes(image)); }
                    catch (Exception) { return null; } // unreadable or not a card image: no usable card
                    _cards[reader] = card;
                }
                return card;
            }
        }
    }
}
