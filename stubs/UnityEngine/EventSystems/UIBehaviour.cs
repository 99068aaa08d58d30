// Stand-in for UnityEngine.EventSystems.UIBehaviour, the base of the UI components. Part of the
// Unity stand-in (see README, "Stand-ins").
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnValidate() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
