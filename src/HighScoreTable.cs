/*
 * Holds a high-score table as two parallel arrays indexed by place, and seeds every place with a
 * default name and a balance that falls from first place down.
 */
using System;
using System.Xml.Serialization;


namespace Lemonade_Ltd._360
{
    [Serializable]
    public struct HighScoreTable
    {
        /// <summary>
        /// Entry i here pairs with entry i of finalBankBalance; a default-constructed struct leaves
        /// both arrays null.
        /// </summary>
        public String[] name;

        public int[] finalBankBalance;

        public HighScoreTable(int numberOfPlaces)
        {
            name = new String[numberOfPlaces];
            finalBankBalance = new int[numberOfPlaces];

            for (int i = 0; i < numberOfPlaces; i++)
            {
                // Each default name is padded to 16 characters. With numberOfPlaces of 12, places
                // 0 to 9 get distinct entries, and places 10 and 11 both get the 2000 fallback.
                switch (i)
                {
                    case 0: name[i] = "  Lemonade Ltd. "; finalBankBalance[i] = 15000; break;
                    case 1: name[i] = "   Lemon Corp.  "; finalBankBalance[i] = 14000; break;
                    case 2: name[i] = "  Lemons 'R' Us "; finalBankBalance[i] = 13000; break;
                    case 3: name[i] = "Better Lemonade "; finalBankBalance[i] = 12000; break;
                    case 4: name[i] = "Bitter Lemonade "; finalBankBalance[i] = 11000; break;
                    case 5: name[i] = "    Yellowade   "; finalBankBalance[i] = 10000; break;
                    case 6: name[i] = " Yummy Lemonade "; finalBankBalance[i] = 8000; break;
                    case 7: name[i] = "Get Yer Lemonade"; finalBankBalance[i] = 6000; break;
                    case 8: name[i] = "Yo Yo Lemonade! "; finalBankBalance[i] = 5000; break;
                    case 9: name[i] = " mmm... Lemonade"; finalBankBalance[i] = 3500; break;
                    default: name[i] = "   Lemon Shack  "; finalBankBalance[i] = 2000; break;
                }
            }
        }
    }
}
