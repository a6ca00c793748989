/*
 * Declares a service stepped through an IEnumerator with frame delta time and explicitly disposed.
 */
using System.Collections;

namespace NorneRel.Utilities.Mono {

    public interface IMonoUtilityService {
        IEnumerator Update (float deltaTime);

        void Dispose ();
    }

}
