/*
 * Simulates one day of selling glasses, and separately maps an index onto a character. BeginDay
 * folds a raw weather roll of 0 to 20 onto a 0 to 10 scale, derives a forecast level from it and
 * sets both weather texts. calculateDay then turns weather, signs, price and glasses made into
 * sales, expenses, profit and bank balances, and BreakEvenPoint reads the expenses it stored. The
 * day class keeps every input and result in public fields that callers set and read around these
 * calls. Initial maps a wrapping index onto one of 57 characters, and Program starts the game.
 */
#region Using System
using System;
#endregion
#region Using XNA Framework
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Lemonade_Ltd._360
{
    /// <summary>
    /// All state is public and reused: BeginDay rewrites weather and weatherForecastNumber in
    /// place, so calling it twice on one day folds an already mapped value again, for instance 7
    /// becomes 5.
    /// </summary>
    internal class day
    {
        public int weather;
        public float weatherFactor;

        public string weatherForecast;
        /// <summary>
        /// Before BeginDay a value of 0 to 6 acts as an offset against the true weather, with 3
        /// meaning exact; afterwards it holds the forecast level. Values outside 0 to 6 pass
        /// through unchanged.
        /// </summary>
        public int weatherForecastNumber;
        public string weatherDescription;

        public int numberOfSigns;
        public float signsFactor;
        /// <summary>
        /// Starts at 1 and is rebuilt by calculateDay as the factorial of numberOfSigns; from 13
        /// signs upward the product no longer fits in an int.
        /// </summary>
        public int numberOfSignsFactorial = 1;

        public int pricePerGlass;
        public float priceFactor;

        public int numberOfGlassesMade;

        public int potentialNumberOfGlassesSold;
        public int numberOfGlassesSold;

        /// <summary>
        /// Per-unit costs that calculateDay multiplies into stock and advertising expenses.
        /// </summary>
        public int costPerGlass = 10;
        public int costPerSign = 25;


        public int advertisingExpenses;
        public int stockExpenses;
        public int totalExpenses;
        public int income;
        public int profit;

        public int bankBalance;
        /// <summary>
        /// Starting balance less the day's expenses, that is, the balance after paying for stock
        /// and signs but before any income.
        /// </summary>
        public int bankBalanceBeforeProfit;
        public int startingBankBalance;

        /// <summary>
        /// Returns how many glasses must sell to cover totalExpenses, so it reads the value
        /// calculateDay last stored; pricePerGlass must be non-zero for a meaningful count.
        /// </summary>
        public int BreakEvenPoint()
        {
            float r = (float)totalExpenses / pricePerGlass;
            int q = (int)r;
            // Rounds any fractional remainder up: 625 / 30 = 20.83 gives 21, while 600 / 30 = 20
            // stays 20.
            if (r - q > 0) {
                q = q + 1;
            }
            return q;
        }
        
        
        /// <summary>
        /// Sets weather, weatherForecastNumber, weatherForecast and weatherDescription in that
        /// order; both texts come from the folded weather, not the raw roll.
        /// </summary>
        public void BeginDay()
        {
            // Folds 0 to 20 onto 0 to 10: 0 to 4 keep their value, then 5→4, 6–7→5, 8–9→6,
            // 10–12→7, 13–15→8, 16–18→9 and 19–20→10, so high rolls crowd into the top levels.
            // Values outside 0 to 20 are left as they are.
            switch (weather)
            {
                case 0:
                    weather = 0;
                    break;
                case 1:
                    weather = 1;
                    break;
                case 2:
                    weather = 2;
                    break;
                case 3:
                    weather = 3;
                    break;
                case 4:
                    weather = 4;
                    break;
                case 5:
                    weather = 4;
                    break;
                case 6:
                    weather = 5;
                    break;
                case 7:
                    weather = 5;
                    break;
                case 8:
                    weather = 6;
                    break;
                case 9:
                    weather = 6;
                    break;
                case 10:
                    weather = 7;
                    break;
                case 11:
                    weather = 7;
                    break;
                case 12:
                    weather = 7;
                    break;
                case 13:
                    weather = 8;
                    break;
                case 14:
                    weather = 8;
                    break;
                case 15:
                    weather = 8;
                    break;
                case 16:
                    weather = 9;
                    break;
                case 17:
                    weather = 9;
                    break;
                case 18:
                    weather = 9;
                    break;
                case 19:
                    weather = 10;
                    break;
                case 20:
                    weather = 10;
                    break;
            }
            // The forecast is the folded weather shifted by the offset minus 3 and clamped to 1 to
            // 10: weather 7 with offset 1 gives 5, with offset 6 gives 10, and weather 2 with
            // offset 0 clamps from -1 up to 1. The first branch clamps in float and truncates back
            // to int, the others clamp as ints.
            if (weatherForecastNumber == 0 || weatherForecastNumber == 1 || weatherForecastNumber == 2)
            {weatherForecastNumber = (int)MathHelper.Clamp ((weather - 3f) + weatherForecastNumber, 1f, 10f);}
            else if (weatherForecastNumber == 3)
            {weatherForecastNumber = MathHelper.Clamp (weather, 1 , 10);}
            else if (weatherForecastNumber == 4 || weatherForecastNumber == 5 || weatherForecastNumber == 6)
            {weatherForecastNumber = MathHelper.Clamp ((weather - 3) + weatherForecastNumber, 1, 10);}
            
            // Any level from 0 to 10 picks a label; a level outside that range leaves
            // weatherForecast as it was.
            switch (weatherForecastNumber)
            {
                case 0:
                    weatherForecast = "Stormy";
                    break;
                case 1:
                    weatherForecast = "Rainy";
                    break;
                case 2:
                    weatherForecast = "Gales";
                    break;
                case 3:
                    weatherForecast = "Wet";
                    break;
                case 4:
                    weatherForecast = "Cloudy";
                    break;
                case 5:
                    weatherForecast = "Cool";
                    break;
                case 6:
                    weatherForecast = "Dry";
                    break;
                case 7:
                    weatherForecast = "Clear";
                    break;
                case 8:
                    weatherForecast = "Warm";
                    break;
                case 9:
                    weatherForecast = "Sunny";
                    break;
                case 10:
                    weatherForecast = "Scorcher";
                    break;
            }
            
            // Same labels as the forecast, but taken from the folded weather itself; a weather
            // outside 0 to 10 leaves the previous text.
            switch (weather)
            {
               case 0:
                   weatherDescription = "Stormy";
                   break;
                case 1:
                    weatherDescription = "Rainy";
                    break;
                case 2:
                    weatherDescription = "Gales";
                    break;
                case 3:
                    weatherDescription = "Wet";
                    break;
                case 4:
                    weatherDescription = "Cloudy";
                    break;
                case 5:
                    weatherDescription = "Cool";
                    break;
                case 6:
                    weatherDescription = "Dry";
                    break;
                case 7:
                    weatherDescription = "Clear";
                    break;
                case 8:
                    weatherDescription = "Warm";
                    break;
                case 9:
                    weatherDescription = "Sunny";
                    break;
                case 10:
                    weatherDescription = "Scorcher";
                    break;
            }
        }

        public void calculateDay()
        {
            // Reset before the loop so repeated calls do not multiply onto the last result; with
            // zero or negative signs the loop does not run and the value stays 1.
            numberOfSignsFactorial = 1;
            for (int i = numberOfSigns; i > 0; i--)
            {
                numberOfSignsFactorial = numberOfSignsFactorial * i;
            }
            
            
            // Grows faster than linearly with weather and is 0 when weather is 0, so nothing
            // sells: weather 7 gives 0.7 × 4.667^1.2 ≈ 4.45 and weather 10 gives about 9.74.
            weatherFactor = (weather / 10.0f) * (float)Math.Pow((weather / 1.5f), 1.2f);
            // numberOfSigns / 2 is integer division before the square root, so 0 or 1 sign gives
            // 1, 5 signs give √2 + 1 ≈ 2.41 and 8 signs give 3.
            signsFactor = (float)Math.Pow (numberOfSigns / 2, 0.5) + 1;
            // The price is squared as an int, then scaled; the 0.005 keeps the divisor above zero,
            // so a price of 0 gives 400 and a price of 25 gives 2 / 0.255 ≈ 7.84, falling steeply
            // as price rises.
            priceFactor = 2f / (pricePerGlass * pricePerGlass / 10000f * 4f + 0.005f);
            
            // Demand is the product of the three factors truncated toward zero: 4.45 × 2.41 × 7.84
            // ≈ 84 glasses for weather 7, 5 signs and price 25.
            potentialNumberOfGlassesSold = (int)(weatherFactor * signsFactor * priceFactor);
            numberOfGlassesSold = potentialNumberOfGlassesSold;
            // Sales cannot exceed the glasses made, so with 50 made the 84 above becomes 50.
            numberOfGlassesSold = MathHelper.Clamp(numberOfGlassesSold, 0, numberOfGlassesMade);


            // Expenses count every glass made, sold or not: 5 signs and 50 glasses cost 125 + 500
            // = 625, and 50 sold at 25 bring 1250, a profit of 625.
            advertisingExpenses = numberOfSigns * costPerSign;
            stockExpenses = numberOfGlassesMade * costPerGlass;
            totalExpenses = advertisingExpenses + stockExpenses;
            income = numberOfGlassesSold * pricePerGlass;
            profit = income - totalExpenses;


            // startingBankBalance must be set before this call; with it at 1000 the example ends
            // at 1625, and bankBalanceBeforeProfit is 375.
            bankBalance = startingBankBalance + profit;
            bankBalanceBeforeProfit = startingBankBalance - totalExpenses;
        }

    }

    /// <summary>
    /// Turns initialValue into a one-character string, wrapping the index first so it stays within
    /// the 57 entries.
    /// </summary>
    internal class Initial
    {
        public int initialValue;
        public string initial;
        public void makeInitial() {
            // Wrapping sends anything above 56 to 0 and anything below 0 to 56, so stepping by one
            // cycles endlessly; a jump to 60 lands on 0, not 3.
            if (initialValue > 56)
            {
                initialValue = 0;
            }

            if (initialValue < 0)
            {
                initialValue = 56;
            }

            // Index 0 is a space, 1 to 4 are punctuation, 5 to 30 are A to Z and 31 to 56 are a to
            // z.
            switch (initialValue)
            {
                case 0:
                    initial = " ";
                    break;
                case 1:
                    initial = "'";
                    break;
                case 2:
                    initial = "!";
                    break;
                case 3:
                    initial = "&";
                    break;
                case 4:
                    initial = ".";
                    break;
                case 5:
                    initial = "A";
                    break;
                case 6:
                    initial = "B";
                    break;
                case 7:
                    initial = "C";
                    break;
                case 8:
                    initial = "D";
                    break;
                case 9:
                    initial = "E";
                    break;
                case 10:
                    initial = "F";
                    break;
                case 11:
                    initial = "G";
                    break;
                case 12:
                    initial = "H";
                    break;
                case 13:
                    initial = "I";
                    break;
                case 14:
                    initial = "J";
                    break;
                case 15:
                    initial = "K";
                    break;
                case 16:
                    initial = "L";
                    break;
                case 17:
                    initial = "M";
                    break;
                case 18:
                    initial = "N";
                    break;
                case 19:
                    initial = "O";
                    break;
                case 20:
                    initial = "P";
                    break;
                case 21:
                    initial = "Q";
                    break;
                case 22:
                    initial = "R";
                    break;
                case 23:
                    initial = "S";
                    break;
                case 24:
                    initial = "T";
                    break;
                case 25:
                    initial = "U";
                    break;
                case 26:
                    initial = "V";
                    break;
                case 27:
                    initial = "W";
                    break;
                case 28:
                    initial = "X";
                    break;
                case 29:
                    initial = "Y";
                    break;
                case 30:
                    initial = "Z";
                    break;
                case 31:
                    initial = "a";
                    break;
                case 32:
                    initial = "b";
                    break;
                case 33:
                    initial = "c";
                    break;
                case 34:
                    initial = "d";
                    break;
                case 35:
                    initial = "e";
                    break;
                case 36:
                    initial = "f";
                    break;
                case 37:
                    initial = "g";
                    break;
                case 38:
                    initial = "h";
                    break;
                case 39:
                    initial = "i";
                    break;
                case 40:
                    initial = "j";
                    break;
                case 41:
                    initial = "k";
                    break;
                case 42:
                    initial = "l";
                    break;
                case 43:
                    initial = "m";
                    break;
                case 44:
                    initial = "n";
                    break;
                case 45:
                    initial = "o";
                    break;
                case 46:
                    initial = "p";
                    break;
                case 47:
                    initial = "q";
                    break;
                case 48:
                    initial = "r";
                    break;
                case 49:
                    initial = "s";
                    break;
                case 50:
                    initial = "t";
                    break;
                case 51:
                    initial = "u";
                    break;
                case 52:
                    initial = "v";
                    break;
                case 53:
                    initial = "w";
                    break;
                case 54:
                    initial = "x";
                    break;
                case 55:
                    initial = "y";
                    break;
                case 56:
                    initial = "z";
                    break;
            }
        }
    }

    /// <summary>
    /// Main Program!
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main (string[] args)
        {
            // The using block disposes the game once Run returns, also when it ends with an
            // exception.
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
