/*
 * Builds RouteStep objects for an initializer declared in XAML, where ProvideValue returns the
 * initializer itself. CreateInstance takes the first router bit and a cut depth from services that
 * Bootstrapper resolves when the class is first used.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;
using DevExpress.Mvvm.Native;
using ProGen.CIL.Contracts;
using ProGen.CIL.Geometry;

#endregion

namespace ProGen.PLL
{
    public class RouteStepInitializer : MarkupExtension, IInstanceInitializer
    {
        public RouteStepInitializer( ) => Types = new List<TypeInfo> { new( typeof( RouteStep ), EmbeddedStrings.LookupString( 1733603180 ) ) };
        /// <summary>
        /// These static fields resolve once, at type initialization, so Bootstrapper must be ready
        /// before the class is first touched.
        /// </summary>
        private static readonly IParameter _par = Get< IParameter >( );
        private static readonly IMain _main = Get< IMain >( );
        private static readonly INotifier _message = Get< INotifier >( );
        /// <summary>
        /// As a delegate, this asks Bootstrapper for a RouteStep on each call.
        /// </summary>
        private static readonly Func< RouteStep > _factory = Get< RouteStep >;

        public override object ProvideValue( IServiceProvider serviceProvider ) { return this; }

        public IEnumerable< TypeInfo > Types { get; private set; }

        private static T Get< T >( ) => ( T )Bootstrapper.GetInstance( typeof( T ) );

        public object CreateInstance( TypeInfo type = null )
        {
            // With a null or empty router list, it reports an error and returns null instead of a
            // step with no bit.
            if( _par.RouterList is null || !_par.RouterList.Any( ) )
            {
                _message.Error( "Создание этапа маршрута.", "Ошибка." );
                return null;
            }

            var routeStep = _factory( );
            routeStep.Bit = _par.RouterList[0];
            // The depth runs past the part's thickness: a thickness of 18 plus a RoutingDepth of 2
            // gives 20.
            routeStep.Depth = _main.SelectedDet.Spec.Thk + _par.RoutingDepth;
            routeStep.ShowBeg = true;
            routeStep.ShowEnd = false;
            return routeStep;
        }
    }
}
