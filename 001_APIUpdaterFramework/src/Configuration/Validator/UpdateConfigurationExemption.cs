using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace APIUpdater.Framework.Configuration.Validator
{
    /// <summary>
    /// Defines a set of exemptions that should not be matched during validations.
    /// Those exemptions can be entities (<see cref="IEntityReference"/> instances) or references (<see cref="IReferenceSpec"/> instances),
    /// which are internally transformed into entities.
    /// </summary>
    public class UpdateConfigurationExemption
    {
        /// <summary>
        /// The list is held by reference, so later changes made by the caller affect matching.
        /// </summary>
        IList<IEntityReference> _exemptions;

        /// <summary>
        /// Initializes and configures a new instance of <see cref="UpdateConfigurationExemption"/>.
        /// </summary>
        /// <param name="exemptions">Exemptions.</param>
        public UpdateConfigurationExemption(IList<IEntityReference> exemptions)
        {
            _exemptions = exemptions;
        }

        /// <summary>
        /// Determines whether the specified source should be ignored.
        /// </summary>
        /// <returns><c>true</c> if the specified source should be ignored; otherwise, <c>false</c>.</returns>
        /// <param name="source">Source.</param>
        public bool ShouldIgnore(TypeReferenceSpec source)
        {
            // An empty exemption list never ignores anything.
            return _exemptions.Any(t => t.Matches(source));
        }

        /// <summary>
        /// Determines whether the specified source should be ignored.
        /// </summary>
        /// <returns><c>true</c> if the specified source should be ignored; otherwise, <c>false</c>.</returns>
        /// <param name="source">Source.</param>
        public bool ShouldIgnore(MemberReferenceSpec source)
        {
            return _exemptions.Any(t => t.Matches(source));
        }
    }
}
