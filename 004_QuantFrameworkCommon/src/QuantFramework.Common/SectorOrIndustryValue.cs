/*
 * Holds one snapshot of market figures for a sector or industry at an optional price time: the
 * one-day price change, market capitalisation and a set of valuation, profitability and debt
 * ratios. Every figure is a nullable double, so null marks a value that is absent, and the
 * parameterless constructor leaves them all null.
 */
using System;


namespace QuantFramework.Common
{
    public class SectorOrIndustryValue
    {
        /// <summary>
        /// All backing fields start as null until a setter or the full constructor fills them in.
        /// </summary>
        DateTime? priceTime = null;
        double? one_Day_Price_Change_Percent = null;
        double? market_Cap = null;
        double? pE_Ratio = null;
        double? rOE_Percent = null;
        double? div_Yield_Percent = null;
        double? long_Term_Debt_To_Equity = null;
        double? price_To_Book_Value = null;
        double? net_Profit_Margin_Percent_mrq = null;
        double? price_To_Free_Cash_Flow_mrq = null;


        public DateTime? PriceTime
        {
            get { return priceTime; }
            set { priceTime = value; }
        }


        public double? One_Day_Price_Change_Percent
        {
            get { return one_Day_Price_Change_Percent; }
            set { one_Day_Price_Change_Percent = value; }
        }

        public double? Market_Cap
        {
            get { return market_Cap; }
            set { market_Cap = value; }
        }

        public double? PE_Ratio
        {
            get { return pE_Ratio; }
            set { pE_Ratio = value; }
        }

        public double? ROE_Percent
        {
            get { return rOE_Percent; }
            set { rOE_Percent = value; }
        }

        public double? Div_Yield_Percent
        {
            get { return div_Yield_Percent; }
            set { div_Yield_Percent = value; }
        }

        public double? Long_Term_Debt_To_Equity
        {
            get { return long_Term_Debt_To_Equity; }
            set { long_Term_Debt_To_Equity = value; }
        }

        public double? Price_To_Book_Value
        {
            get { return price_To_Book_Value; }
            set { price_To_Book_Value = value; }
        }

        public double? Net_Profit_Margin_Percent_mrq
        {
            get { return net_Profit_Margin_Percent_mrq; }
            set { net_Profit_Margin_Percent_mrq = value; }
        }

        public double? Price_To_Free_Cash_Flow_mrq
        {
            get { return price_To_Free_Cash_Flow_mrq; }
            set { price_To_Free_Cash_Flow_mrq = value; }
        }


        public SectorOrIndustryValue() { }

        /// <summary>
        /// Takes every figure by position, in the same order as the fields are declared. Nine of
        /// the ten parameters are double?, so swapping two of them still compiles and stores the
        /// values under the wrong properties.
        /// </summary>
        public SectorOrIndustryValue(DateTime? priceTime, double? one_Day_Price_Change_Percent, double? market_Cap, double? pE_Ratio, double? rOE_Percent, double? div_Yield_Percent, double? long_Term_Debt_To_Equity,
            double? price_To_Book_Value, double? net_Profit_Margin_Percent_mrq, double? price_To_Free_Cash_Flow_mrq)
        {
            this.priceTime = priceTime;
            this.one_Day_Price_Change_Percent = one_Day_Price_Change_Percent;
            this.market_Cap = market_Cap;
            this.pE_Ratio = pE_Ratio;
            this.rOE_Percent = rOE_Percent;
            this.div_Yield_Percent = div_Yield_Percent;
            this.long_Term_Debt_To_Equity = long_Term_Debt_To_Equity;
            this.price_To_Book_Value = price_To_Book_Value;
            this.net_Profit_Margin_Percent_mrq = net_Profit_Margin_Percent_mrq;
            this.price_To_Free_Cash_Flow_mrq = price_To_Free_Cash_Flow_mrq;
        }
    }
}
