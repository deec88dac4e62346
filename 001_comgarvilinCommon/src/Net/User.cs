/*
 * Plain holder for a user's name, password and link, all freely settable.
 */
namespace com.garvilin.Common.Net
{
    public class User
    {
        public string Name { get; set; }
        public string Password { get; set; }
        public string Link { get; set; }

        public User()
        {
        }
    }   
}
