/*
 * Base for battle action sources: empty virtual Unity lifecycle hooks that subclasses override and
 * extend by calling base.
 */
using UnityEngine;

namespace Battle.ActionSource
{
    public abstract class AbstractActionSource : MonoBehaviour
    {
        protected virtual void Awake()
        {

        }
        protected virtual void Start()
        {

        }
        protected virtual void Update()
        {

        }

        protected virtual void OnDestroy()
        {

        }
    }
}
