/*
 * Shows a page that binds to itself and offers a fixed six-item list of Weather records, using
 * Temp for a price string and Date for a label such as Gold or a heading.
 */
using Savings.Model.Common;
using Savings.Services;
using Savings.Services.DTO;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Savings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class detail : ContentPage
    {

        public detail()
        {
            InitializeComponent();
            // Setting the page as its own binding context lets the XAML bind directly to Weathers.
            BindingContext = this;
        }

        public List<Weather> Weathers
        {
            // Each read builds a new list, and nothing raises change notification.
            get { return WeatherData(); }
        }
		
        private List<Weather> WeatherData()
        {
            // Four entries leave Temp empty and act as text-only rows.
            return new List<Weather> {
                new Weather { Temp = "3336.00", Date = "Gold", Icon="weather.png" },
				new Weather { Temp = "46.50", Date = "Silver", Icon="weather.png" },
				new Weather { Temp = "", Date = "Floor Details", Icon="weather.png" },
                new Weather { Temp = "", Date = "BIGGEST SINGLE DISPLAY Jewellers IN THE WORLD", Icon="weather.png" },
				new Weather { Temp = "", Date = "10 MEGA FLOORS FOR AMAZING SHOPPING", Icon="weather.png" },
				new Weather { Temp = "", Date = "TERMS & CONDITIONS", Icon="weather.png" },
				
            };
        }

    }
}
