# Writes src/ServerTasksService.NotImplemented.cs: every ServerTasks operation (weldeRel/src/ServerTasks.cs)
# not named in implemented.txt, throwing NotImplementedException. Run it again when the contract changes:
#   python3 stubs/ProductServer/gen-not-implemented.py
import os,re,sys
here=os.path.dirname(os.path.abspath(__file__))
src=open(os.path.join(here,'..','..','weldeRel','src','ServerTasks.cs')).read()
body=src[src.index('public interface ServerTasks {')+len('public interface ServerTasks {'):src.rindex('}')]
body=re.sub(r'(?m)^\s*\[.*\]\s*$','',body)
impl=set(open(os.path.join(here,'implemented.txt')).read().split())
out=[]
names=[]
for decl in body.split(';'):
    d=' '.join(decl.split())
    if not d: continue
    m=re.match(r'(.+?)\s+(\w+)\((.*)\)$',d)
    ret,name,params=m.groups()
    names.append(name)
    if name in impl: continue
    out.append('        public %s %s(%s)\n        {\n            throw new NotImplementedException();\n        }\n'%(ret,name,params))
missing=impl-set(names)
if missing: print('unknown',missing,file=sys.stderr)
hdr='''// Stand-in for the product's own server (not in the tree, can't be had): the operations of the
// ServerTasks contract that no job here calls. Each throws NotImplementedException.
using System;

namespace ProductServer
{
    public partial class ServerTasksService
    {
'''
open(os.path.join(here,'src','ServerTasksService.NotImplemented.cs'),'w').write(hdr+'\n'.join(out)+'    }\n}\n')
print(len(names),len(out))
