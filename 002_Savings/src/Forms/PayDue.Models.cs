/*
 * Nested data models for the PayDue tabbed page: SCHEME describes a scheme offered for joining,
 * and LiveScheme describes a member's running scheme. Both derive their logo flags from
 * WEIGHTLEDGER. Exactly "Y" shows the weight logo; any other value, including null, shows the
 * amount logo. Several setters fill other properties as a side effect, so the order of assignment
 * matters. LiveScheme.SCHEMETYPE reads INSWEIGHT, INSAMOUNT and App.rate.GRate, so those must
 * already be set when it is assigned.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;

namespace Savings.Forms
{
    public partial class PayDue : TabbedPage
    {
        public class SCHEME
        {
            public string SCHEMEID { get; set; }
            public string SCHEMENAME { get; set; }
            public string INSTALMENT { get; set; }
            public bool LOGO_AMOUNT
            {
                get { return WEIGHTLEDGER != "Y"; }
            }
            public bool LOGO_WEIGHT
            {
                get { return WEIGHTLEDGER == "Y"; }
            }
            public string WEIGHTLEDGER { get; set; }
            public string SCHEMETYPE { get; set; }
            public string MAXINSPERMONTH { get; set; }
            public string METALTYPE
            {
                // Write-only setter that stores a display name in METALTYPE_. "G" gives Gold and
                // "S" gives Silver. Any other value, including null or lowercase, gives "Others".
                set
                {
                    if (value == "G")
                        METALTYPE_ = "Gold";
                    else if (value == "S")
                        METALTYPE_ = "Silver";
                    else
                        METALTYPE_ = "Others";
                }
            }
            public string METALTYPE_ { get; set; }
            public string GIFTMININS { get; set; }
            public string FREEINS
            {
                // Write-only setter: only the exact string "Y" makes FREEINS_IsVisible true. "y",
                // null or anything else makes it false.
                set
                {
                    if (value == "Y")
                        FREEINS_IsVisible = true;
                    else
                        FREEINS_IsVisible = false;
                }
            }
            public bool FREEINS_IsVisible { get; set; }
            public string FREEINSNO { get; set; }
            public string FREEINSCODE { get; set; }
            public List<string> AMOUNT { get; set; }
            public bool IsDet { get; set; } = false;
            public string SELECT_AMOUNT { get; set; }
        }


        public class LiveScheme
        {
            public string AUTHPENDING { get; set; }
            public string JOINDATE { get; set; }
            public string _STATUS;
            public string _PayStatus;
            public string SCHEMEID { get; set; }
            public string SCHEMENAME { get; set; }
            public string GROUPCODE { get; set; }
            public string REGNO { get; set; }
            public string PNAME { get; set; }
            public string MOBILENO { get; set; }
            public string INSAMOUNT { get; set; }
            public string INSWEIGHT { get; set; }
            public string PAINDINS { get; set; }
            public string NOOFINS { get; set; }
            public string AMOUNT { get; set; }
            public string WEIGHT { get; set; }
            public bool LOGO_AMOUNT
            {
                get { return WEIGHTLEDGER != "Y"; }
            }
            public bool LOGO_WEIGHT
            {
                get { return WEIGHTLEDGER == "Y"; }
            }
            public string WEIGHTLEDGER { get; set; }
            public bool DISPLAYWEIGHT { get; set; } = false;
            public string STATUS { get; set; }
            public string ACTIVE_ { get; set; }
            public string FIXEDINS { get; set; }
            public string ACTIVE { get; set; }
            public string PayStatus { get; set; }
            public bool Stkdet { get; set; }
            public bool StkPending { get; set; } = false;

            public string SCHTYPE { get; set; }
            public string INS { get; set; }
            private string _schemeType;
            public string SCHEMETYPE
            {
                get { return _schemeType; }
                set
                {
                    _schemeType = value;
                    // For "W", INS becomes the weight with a unit, and AMOUNT is weight times the
                    // gold rate rounded to a whole number. For example, INSWEIGHT "2.5" and GRate
                    // 6000 give INS "2.5 g" and AMOUNT "15000". The parsing follows the current
                    // culture's number format. If INSWEIGHT is null, the ToString call throws.
                    if (value == "W")
                    {
                        SCHTYPE = "WEIGHT";
                        INS = INSWEIGHT + " g";
                        AMOUNT = Convert.ToString(Math.Round(Convert.ToDouble(INSWEIGHT.ToString()) * Convert.ToDouble(App.rate.GRate.ToString()), 0));
                    }
                    else
                    {
                        SCHTYPE = "Amount";
                        // Any non-"W" value, including null, is treated as an amount scheme.
                        // AMOUNT is left as it was.
                        INS = INSAMOUNT;
                    }
                }
            }
            /// <summary>
            /// Reads App.rate.GRate on every access, so it always reflects the current rate rather
            /// than the rate used when AMOUNT was computed.
            /// </summary>
            public string RATE { get { return App.rate.GRate.ToString(); } }
            public int MAXINSPERMONTH { get; set; }
            public int PAIDINSMONTH { get; set; }
        }
    }
}
