/*
 * Base for all event payloads: each starts uncanceled, and Cancel sets a private flag that nothing
 * in this class clears.
 */
namespace DB.Events
{
    public abstract class Event
    {
        private bool _canceled;

        public bool canceled { get { return _canceled; } }

        protected Event()
        {

        }

        public void Cancel()
        {
            _canceled = true;
        }
    }
}
