using System.Collections.Generic;

namespace Savings.Forms
{
    /// <summary>
    /// The states a new member chooses from, as the server's state master lists them; STATEID is
    /// the cost centre the member is registered under.
    /// </summary>
    public static class NewMemberJoin
    {
        public static List<STATEMAST> State = new List<STATEMAST>();

        public class STATEMAST
        {
            public string STATEID { get; set; }
            public string STATENAME { get; set; }
        }
    }
}
