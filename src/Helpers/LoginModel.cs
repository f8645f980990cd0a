/*
 * Carries the username and password to AtomController.Login and receives its parsed reply.
 */
namespace MelsaFen.Win.Helpers
{
    public class LoginModel
    {
        public string uu_id { get; set; }
        public int status { get; set; }
        public string message { get; set; }
        public string username { get; set; }
        public string password { get; set; }
    }
}
