using UnityEngine.EventSystems;

/// Interface for objects that wish to handle pointer hover events.
public interface IGvrPointerHoverHandler : IEventSystemHandler {
  /// <summary>
  /// Deriving from IEventSystemHandler lets the Unity event system find and dispatch to
  /// implementers.
  /// </summary>
  void OnGvrPointerHover(PointerEventData eventData);
}
