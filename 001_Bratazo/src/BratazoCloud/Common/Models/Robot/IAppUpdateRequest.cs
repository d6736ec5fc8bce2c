namespace BratazoCloud.Common.Models.Robot
{
    /// <summary>
    /// The commands of IAppUpdateRequestBare, sent by an account for one robot.
    /// </summary>
    public interface IAppUpdateRequest : IAppUpdateRequestBare, IAccountWithRobotID
    {
    }
}
