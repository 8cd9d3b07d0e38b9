/*
 * A message describing a route change. It carries the previous route id, which is null when there
 * was none, the new route id and the route type, and optionally the old and new action types. The
 * shorter constructor leaves both action types at their enum default.
 */
using BusinessLogic.Enums;

namespace ZonalOCR.Messaging
{
    public class AldenoRouteChanged
    {
        public AldenoRouteChanged(long? oldRouteId, long newRouteId, BusinessLogic.Enums.RouteType routeType)
        {
            OldRouteId = oldRouteId;
            NewRouteId = newRouteId;
            RouteType = routeType;
        }

        public AldenoRouteChanged(long? oldRouteId, long newRouteId, BusinessLogic.Enums.RouteType routeType,
            ActionType oldActionType, ActionType newActionType) : this(oldRouteId, newRouteId, routeType)
        {
            OldActionType = oldActionType;
            NewActionType = newActionType;
        }

        public long? OldRouteId { get; set; }
        public long NewRouteId { get; set; }
        public BusinessLogic.Enums.RouteType RouteType { get; set; }
        public BusinessLogic.Enums.ActionType OldActionType { get; set; }
        public BusinessLogic.Enums.ActionType NewActionType { get; set; }
    }
}
