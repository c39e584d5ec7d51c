namespace Ion.Sdk.Idi
{
  using System;
  using System.Linq;
  using System.Threading.Tasks;
  using Ion.Sdk.Ici.Data.Projects;

  /// <summary>
  /// Provides a wrapper around the <see cref="IciProjectInfo"/> class to support <see cref="IObjectInitializer{T}"/>.
  /// </summary>
  public class WorkspaceInfo: IObjectInitializer<IciProjectInfo>
  {
    // the project info to wrap.
    private ProjectInfo projectInfo;

    /// <summary>
    /// Gets the name of the <see cref="WorkspaceInfo"/>.
    /// </summary>
    public string Name
    {
      get => this.projectInfo.Name;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkspaceInfo"/> class.
    /// </summary>
    internal WorkspaceInfo()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkspaceInfo"/> class.
    /// </summary>
    internal WorkspaceInfo(ProjectInfo info)
    {
      this.projectInfo = info;
    }

    IciProjectInfo IObjectInitializer<IciProjectInfo>.ToObject()
    {
      // build a project info from our specified info.
      return IciProjectInfo.CreateFrom(this.projectInfo.FullPath);
    }

    Task<IciProjectInfo> IObjectInitializer<IciProjectInfo>.ToObjectAsync()
    {
      // build a project info from our specified info.
      return Task.FromResult(IciProjectInfo.CreateFrom(this.projectInfo.FullPath));
    }

    object IObjectInitializer<IciProjectInfo>.From(IciProjectInfo info, params object[] parameters)
    {
      // ensure we have a valid info object.
      if (ReferenceEquals(info, null))
        throw new ArgumentNullException(nameof(info));

      this.projectInfo = new ProjectInfo(info.FullPath);
      return this;
    }

    Task<object> IObjectInitializer<IciProjectInfo>.FromAsync(IciProjectInfo info, params object[] parameters)
    {
      return Task.FromResult(((IObjectInitializer<IciProjectInfo>)this).From(info, parameters));
    }
  }
}
