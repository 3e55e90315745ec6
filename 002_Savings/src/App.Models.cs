/*
 * Holds the app's shared state and the plain data shapes it carries. Static fields on App keep one
 * rate, one company profile, one user profile and a notification list that any page can read or
 * replace. Nested classes describe records such as profiles, rates, payment gateway credentials,
 * notifications and dues to pay. None of the classes has logic except PayDuesFor, whose scheme
 * type string also sets a matching flag. The static fields are created once, when App is first
 * used, and live for the process, so a change made by one reader is seen by all the others.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Push;
using Plugin.Permissions.Abstractions;
using Savings.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    public partial class App : Application
    {
        public static bool isFirstTime = true;
        public static Rate rate = new Rate ();
        public static CmpProfile cmpProfile = new CmpProfile ();
        public static UserProfile userProfile = new UserProfile ();
        /// <summary>
        /// A single notification record, kept apart from the list below; adding it to that list
        /// stores a reference, so later edits to this object also show through the list.
        /// </summary>
        public static NotificationList notification = new NotificationList();
        public static List<NotificationList> notificationList = new List<NotificationList>();

        public class CmpProfile
        {
            public string CNAME { get; set; }
            public string CADDRESS1 { get; set; }
            public string CADDRESS2 { get; set; }
            public string CADDRESS3 { get; set; }
            public string CADDRESS4 { get; set; }
            public string CPINCODE { get; set; }
            public string CPHONE { get; set; }
            public string CEMAIL { get; set; }
            public string GSTNO { get; set; }
            public string INSTAID { get; set; }
            public string PLAYSTOREID { get; set; }
            public string WEBSITE { get; set; }
            public string FACEBOOKID { get; set; }
        }

        public class UserProfile
        {
            public string PNAME { get; set; }
            public string ALTERMOBILENO { get; set; }
            public string EMAILID { get; set; }
            public string DOORNO { get; set; }
            public string ADDRESS1 { get; set; }
            public string ADDRESS2 { get; set; }
            public string AREA { get; set; }
            public string CITY { get; set; }
            public string PINCODE { get; set; }
            /// <summary>
            /// Country and COUNTRY are two distinct properties; their setters, like STATE's, are
            /// internal, so only code in this assembly can assign them.
            /// </summary>
            public string Country { get; internal set; }
            public string COUNTRY { get; internal set; }
            public string STATE { get; internal set; }
        }

        public class Rate
        {
            public string GRate { get; set; }
            public string SRate { get; set; }
            public string PRate { get; set; }
        }

        public class PGCredentials
        {
            public string TRANID { get; set; }
            public string APPID { get; set; }
            public string SECRETKEY { get; set; }
        }

        public class NotificationList
        {
            public string Id { get; set; }
            public string Title { get; set; }
            public string Campaign { get; set; }
            public string Message { get; set; }
            public string Image { get; set; }
        }

        public class PayDuesFor
        {
            /// <summary>
            /// Backing field for SCHTYPE; SCHEMETYPE is brought into step only when SCHTYPE is
            /// assigned.
            /// </summary>
            private string schType;

            public string GROUPCODE { get; set; }
            public DateTime INSDATE { get; set; }
            public String RDATE { get; set; }
            public decimal AMOUNT { get; set; }
            public decimal RATE { get; set; }
            public int INSTALLMENT { get; set; }
            public int LIVEINS { get; set; }
            public decimal WEIGHT { get; set; }
            public string PAYABLE { get; set; }
            public bool Selected { get; set; }
            public bool SCHEMETYPE { get; set; }
            public string SCHTYPE 
            {
                get
                {
                    return schType;
                }
                // Only the exact, case-sensitive string "Y" sets SCHEMETYPE to true, while "y",
                // null or any other value sets it false; assigning SCHEMETYPE directly leaves
                // SCHTYPE unchanged.
                set
                {
                    schType = value;
                    if (value == "Y")
                        SCHEMETYPE = true;
                    else
                        SCHEMETYPE = false;
                }
            }
            public DateTime CURDATE { get; set; }
        }
    }
}
