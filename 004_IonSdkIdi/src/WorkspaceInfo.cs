namespace Ion.Sdk.Idi
{
  using System;
  using System.Linq;
  using System.Threading.Tasks;
  using Ion.Sdk.Ici.Data.Projects;

  /// <summary>
  /// Provides a wrapper around the <see cref="IciProjectInfo"/> class to support <see cref="Initializer.IObjectInitializer{T}"/>.
  /// </summary>
  public class WorkspaceInfo: Initializer.IObjectInitializer<IciProjectInfo>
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

    IciProjectInfo Initializer.IObjectInitializer<IciProjectInfo>.ToObject()
    {
      // build a project info from our specified info.
      return IciProjectInfo.CreateFrom(this.projectInfo.FullPath);
    }

    Task<IciProjectInfo> Initializer.IObjectInitializer<IciProjectInfo>.ToObjectAsync()
    {
      // build a project info from our specified info.
      return Task.FromResult(IciProjectInfo.CreateFrom(this.projectInfo.FullPath));
    }

    object Initializer.IObjectInitializer<IciProjectInfo>.From(IciProjectInfo info, params object[] parameters)
    {
      // ensure we have a valid info object.
      if (ReferenceEquals(info, null))
        throw new ArgumentNullException(nameof(info));

      this.projectInfo = new ProjectInfo(info.FullPath);
      return this;
    }

    Task<object> Initializer.IObjectInitializer<IciProjectInfo>.FromAsync(IciProjectInfo info, params object[] parameters)
    {
      return Task.FromResult(((Initializer.IObjectInitializer<IciProjectInfo>)this).From(info, parameters));
    }
  }
}
