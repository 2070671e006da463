/*
 * Declares a deputy controller type with no members beyond BaseController.
 */
using UnityEngine;
using PlayReal;
using com.garrarel.coltexpress.cards;

namespace com.garrarel.coltexpress
{
    public class DeputyController : BaseController
    {
        public DeputyController() { }
    }
}
