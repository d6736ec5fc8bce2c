/*
 * Exposes one robot's maps from that robot's InteractiveMapsHandler and passes the handler's
 * GuiMaps change on as a change of Maps. Delete forwards to the handler and returns its boolean
 * result.
 */
using TelsaRio.Common.InteractiveMaps;
using System.Collections.Generic;
using System.ComponentModel;

namespace TelsaRio.Common.ViewModels
{
    public class InteractiveMapsViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private InteractiveMapsHandler Model;
        private string RobotId;

        public InteractiveMapsViewModel(string robotId)
        {
            RobotId = robotId;
            Model = InteractiveMapsHandler.Instance(robotId);
            // The lambda captures this view model, so the handler's event keeps it reachable for
            // as long as the handler holds the subscription.
            Model.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "GuiMaps")
                {
                    // The view binds to Maps, so the handler's GuiMaps name is translated here.
                    NotifyPropertyChanged("Maps");
                }
            };
        }

        public List<GuiMap> Maps => Model.GuiMaps;
        public bool CanKeep => Model.CanKeep;

        public bool Delete(string mapId)
        {
            return Model.DeleteMap(mapId);
        }

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
