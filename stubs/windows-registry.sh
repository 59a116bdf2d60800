#!/bin/sh
# Stand-in: writes the Windows version values that Sys reads (a Windows 10 22H2 machine, x64) into
# Mono's machine registry, which a Linux machine lacks. The SystemRestore key stays absent.
set -e
store="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine"
key() {
    mkdir -p "$store/$1"
    printf '<values>%s</values>\n' "$2" > "$store/$1/values.xml"
}
key "system/currentcontrolset/control/session manager/environment" \
    '<value name="PROCESSOR_ARCHITECTURE" type="string">AMD64</value>'
key "software/microsoft/windows nt/currentversion" \
    '<value name="CurrentBuildNumber" type="string">19045</value><value name="ReleaseId" type="string">2009</value>'
