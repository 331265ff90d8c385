/*
 * Exposes two parameterless events, one to activate an imposter and one to deactivate it.
 */
namespace Prinelix.Rendering
{
    public interface IImposterController
    {
        event EmptyEventHandler ActivateImposter;
        event EmptyEventHandler DeactivateImposter;
    }
}
